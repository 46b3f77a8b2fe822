/*
 * Multi-binding converter that combines several bool values with the operation named in the
 * parameter: "And", "Or", or a negated form. Fewer than two values, an empty parameter or an
 * unknown name gives false.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Fenberia.Controls.Converters {
	public class MultiBoolToBoolConverter : IMultiValueConverter
	{
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			if (values == null || values.Count() < 2)
				return false;

			var command = parameter as string;

			if (string.IsNullOrEmpty(command))
				return false;

			switch (command)
			{
				case "And":
					return And(values);
				case "Or":
					return OR(values);
				// Negations of And and Or, so "ReverseAnd" of true and false gives true.
				case "ReverseAnd":
					return !And(values);
				case "ReverseOr":
					return !OR(values);
				default:
					return false;
			}
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// The foreach casts each object to bool, so every bound value must be a boxed bool. Both
		/// helpers stop at the first deciding value.
		/// </summary>
		bool And(object[] values)
		{
			foreach (bool value in values)
			{
				if (!value)
					return false;
			}

			return true;
		}

		bool OR(object[] values)
		{
			foreach (bool value in values)
			{
				if (value)
					return true;
			}

			return false;
		}
	}
}
