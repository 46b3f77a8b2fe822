namespace System.Windows
{
    /// <summary>
    /// Extension methods for Rect type.
    /// </summary>
    public static class RectExtensions
    {
        /// <summary>
        /// Convert a Rectangle to a Thickness instance.
        /// </summary>
        public static Thickness ToThickness(this Rect rect)
        {
            // Right and Bottom are edge coordinates, not distances, so the margin equals the
            // rect's edges only when the rect starts at the origin.
            return new Thickness(rect.Left, rect.Top, rect.Right, rect.Bottom);
        }
    }
}
