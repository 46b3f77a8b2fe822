/*
 * WPF converter that turns a bound value into Visible or Collapsed by the same '|'-parameter
 * matching as AnyDataToBoolConverter. The last parameter element chooses the mode and the earlier
 * elements are matched against the value's string form.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;


namespace Fenberia.Controls.Converters {
	public class AnyDataToVisibilityConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// A null parameter, or one with no '|', leaves this Collapsed.
			Visibility visibility = Visibility.Collapsed;

			string typeStr = $"{value}";
			string conditionstr = parameter as string;

			if (conditionstr == null)
				return visibility;

			string[] conditionStrArray = conditionstr.Split('|');

			// 마지막 요소가 붙을 조건 cond와 매칭한다.
			if (conditionStrArray.Count() < 2)
				return visibility;

			// Example: with "A|B|nor", value "A" is Visible and "C" is Collapsed. With "A|B|x",
			// value "A" is Collapsed and "C" is Visible.
			if ((conditionStrArray.Take(conditionStrArray.Count() - 1)).ToList().Contains(typeStr))
				visibility = conditionStrArray[conditionStrArray.Count() - 1] == "nor" ? Visibility.Visible : Visibility.Collapsed;
			else
				visibility = conditionStrArray[conditionStrArray.Count() - 1] == "nor" ? Visibility.Collapsed : Visibility.Visible;

			return visibility;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
