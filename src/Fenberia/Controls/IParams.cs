namespace Fenberia.Controls
{
    /// <summary>
    /// Content that takes its data from the dialog that opens it.
    /// </summary>
    public interface IParams
    {
        void SetParam(object parameter);
    }
}
