namespace Fenberia.Controls
{
    /// <summary>
    /// The Tag texts of the buttons in ErrorControl.xaml.
    /// </summary>
    public static class Tags
    {
        public const string Restart = "Restart";
        public const string Exit = "Exit";
        public const string Faq = "Faq";
        public const string Close = "Close";
    }
}
