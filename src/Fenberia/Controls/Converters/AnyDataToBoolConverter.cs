/*
 * WPF converter that turns a bound value into a bool by matching the value's string form against a
 * '|'-separated parameter. In the parameter, the last element is a mode flag and the elements
 * before it are candidates. A null parameter, or one without a '|', gives false.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Fenberia.Controls.Converters {
	public class AnyDataToBoolConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var typeStr = $"{value}";
			var conditionstr = parameter as string;

			if (conditionstr == null)
				return false;

			var conditionStrArray = conditionstr.Split('|');

			// 마지막 요소가 붙을 조건 cond와 매칭한다.
			if (conditionStrArray.Count() < 2)
				return false;

			// Example: with parameter "A|B|nor", value "B" gives true and "C" gives false. Any
			// last element other than "nor" inverts both results.
			if ((conditionStrArray.Take(conditionStrArray.Count() - 1)).ToList().Contains(typeStr))
				return conditionStrArray[conditionStrArray.Count() - 1] == "nor";
			else
				return conditionStrArray[conditionStrArray.Count() - 1] != "nor";
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
