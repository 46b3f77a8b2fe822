namespace Fenberia.Controls.Helpers
{
    /// <summary>
    /// The corner of a rect that a resize drags.
    /// </summary>
    public enum AnchorPoint
    {
        LeftTop,
        RightTop,
        LeftBottom,
        RightBottom,
    }
}
