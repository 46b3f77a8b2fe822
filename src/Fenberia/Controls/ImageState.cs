namespace Fenberia.Controls
{
    /// <summary>
    /// The values are the indexes of the four frames of a StateImage strip.
    /// </summary>
    public enum ImageState
    {
        Normal = 0,
        MouseOver = 1,
        Pressed = 2,
        Disabled = 3,
    }
}
