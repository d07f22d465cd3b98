/*
 * Turns a view height and an optional flag into a margin: when the flag is false, the element gets
 * a fixed top margin; otherwise it gets a bottom margin of one eighth of the height times the
 * numeric converter parameter.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using DrameNix.Common.Converters;

namespace QuabeVia.Converter
{
	public class ButtonPositionToBottomMarginConverter : CachedMarkupExtension, IMultiValueConverter
	{
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			// Any unset binding leaves the target untouched, and so does a parameter that is
			// missing or doesn't parse as a double in the current culture, because the parse then
			// fails.
			if (values == null || values.Any(v => v == DependencyProperty.UnsetValue) || !double.TryParse(parameter != null ? parameter.ToString() : null, out var scale))
			{
				return Binding.DoNothing;
			}

			var viewHeight = (double) values[0];
			if (values.Length > 1 && !(bool) values[1])
			{
				return new Thickness(0, 79, 0, 0);
			}

			// Example: a height of 800 with parameter 0.5 gives 800 / 8 * 0.5 = 50 as the bottom
			// margin.
			return new Thickness(0, 0, 0, (viewHeight / 8.0) * scale);
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
