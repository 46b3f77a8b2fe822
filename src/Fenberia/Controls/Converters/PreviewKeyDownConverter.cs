/*
 * MvvmLight event-args converter that wraps a KeyEventArgs together with a PreviewKeyDownType
 * chosen by the converter parameter. The command bound through EventToCommand then receives a
 * PreviewKeyDownResult and can tell which hotkey role the key event belongs to.
 */
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;

namespace Fenberia.Controls.Converters
{
    /// <summary>
    /// Command parameter produced by PreviewKeyDownConverter. It holds the original key event and
    /// the role named in XAML.
    /// </summary>
    public class PreviewKeyDownResult
    {
        public PreviewKeyDownType KeyDownType { get; set; }

        public KeyEventArgs KeyEventArgs { get; set; }
    }

    public class PreviewKeyDownConverter : IEventArgsConverter
    {
        public object Convert(object value, object parameter)
        {
            var keyEventArgs = (KeyEventArgs)value;
            // The parameter is compared by enum member name, so it must be non-null. Any name
            // other than StartHotKey or CloseHotKey falls to General.
            var keyDownTypeName = parameter.ToString();

            if (keyDownTypeName == PreviewKeyDownType.StartHotKey.ToString())
            {
                return new PreviewKeyDownResult
                {
                    KeyDownType = PreviewKeyDownType.StartHotKey, KeyEventArgs = keyEventArgs
                };
            }
            else if (keyDownTypeName == PreviewKeyDownType.CloseHotKey.ToString())
            {
                return new PreviewKeyDownResult()
                {
                    KeyDownType = PreviewKeyDownType.CloseHotKey,
                    KeyEventArgs = keyEventArgs
                };
            }
            else
            {
                return new PreviewKeyDownResult
                {
                    KeyDownType = PreviewKeyDownType.General, KeyEventArgs = keyEventArgs
                };
            }
        }
    }
}
