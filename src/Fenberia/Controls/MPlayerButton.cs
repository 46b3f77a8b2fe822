namespace Fenberia.Controls
{
    using System.Windows.Controls;

    /// <summary>
    /// Custom Button class.
    /// </summary>
    public class MPlayerButton : Button
    {
    }
}
