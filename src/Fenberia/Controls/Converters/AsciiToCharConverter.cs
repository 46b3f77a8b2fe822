using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Data;

namespace Fenberia.Controls.Converters
{
    public class AsciiToCharConverter : IValueConverter
    {
        private static readonly Regex CharacterCode = new Regex("&#([0-9]+);");

        /// <summary>
        /// Turns each decimal character code such as "&amp;#39;" into its character, so
        /// "Tom&amp;#39;s" becomes "Tom's". A value that is not a string comes back as it is.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is string text))
                return value;

            return CharacterCode.Replace(text, match => char.ConvertFromUtf32(int.Parse(match.Groups[1].Value)));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
