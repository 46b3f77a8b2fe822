namespace Fenberia.Controls
{
    /// <summary>
    /// Which resize handles of a WidgetPositionSelector are shown.
    /// </summary>
    public enum WidgetResizeMode
    {
        None,
        All,
        Vertical,
        Horizontal,
        Diagonal,
    }
}
