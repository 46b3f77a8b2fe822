namespace Fenberia.Controls.Converters
{
    public enum PreviewKeyDownType
    {
        StartHotKey,
        CloseHotKey,
        General,
    }
}
