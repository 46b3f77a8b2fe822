/*
 * Tells whether code runs in a XAML designer, by checking design mode on a new DependencyObject.
 */
using System.ComponentModel;
using System.Windows;

namespace Fenberia.Controls.Helpers
{
    public static class DesignHelper
    {
        public static bool GetIsInDesignTime()
        {
            return DesignerProperties.GetIsInDesignMode(new DependencyObject());
        }
    }

}
