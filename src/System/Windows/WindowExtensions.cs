using Fenberia.Controls;

namespace System.Windows
{
    /// <summary>
    /// Extension methods for Window type
    /// </summary>
    public static class WindowExtensions
    {
        /// <summary>
        /// Show the Toast Control.
        /// </summary>
        /// <param name="me">The window</param>
        /// <param name="message">Text of toast message</param>
        public static void ShowToast(this Window me, string message)
        {
            // Toast.Show logs and returns without showing anything when the window has no Panel
            // reachable through its content and Decorator children.
            Toast.Show(message, me);
        }
    }
}
