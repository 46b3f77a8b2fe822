/*
 * Builds an Int32Rect from double values, cutting each one toward zero with an integer cast.
 */
using System.Windows;

namespace Fenberia.Controls.Helpers
{
    public class BitmapHelper
    {
        public static Int32Rect GetInt32Rect(double x, double y, double width, double height)
        {
            return new Int32Rect((int) x, (int) y, (int) width, (int) height);
        }
    }
}
