namespace System.Windows.Input
{
    /// <summary>
    /// Key event args extension methods
    /// </summary>
    public static class KeyEventArgsExtensions
    {
        /// <summary>
        /// Check if ALT + F4 has been pressed
        /// </summary>
        public static bool IsAltF4Pressed(this KeyEventArgs args)
        {
            // With Alt held, WPF reports Key.System and puts the real key in SystemKey, so F4 is
            // checked there.
            return args.Key == Key.System && args.SystemKey == Key.F4;
        }

        /// <summary>
        /// Check if ALT + F4 or ESC have been pressed.
        /// </summary>
        public static bool IsAltF4OrEscapePressed(this KeyEventArgs args)
        {
            // Escape is checked on Key, so Alt+Escape does not count here.
            return args.Key == Key.Escape || args.IsAltF4Pressed();
        }
    }
}
