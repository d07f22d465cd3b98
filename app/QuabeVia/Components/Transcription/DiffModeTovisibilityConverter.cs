/*
 * Multi-binding converter that yields a bool. It passes values[1] through unless values[0] is
 * true, which forces false.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using DrameNix.Common.Converters;

namespace QuabeVia.Components.Transcription
{
	public class DiffModeTovisibilityConverter : CachedMarkupExtension, System.Windows.Data.IMultiValueConverter
	{
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			// Bindings that are not yet resolved supply UnsetValue, so this returns false instead
			// of letting the bool casts below throw.
			if (values == null || values.Any(v => v == DependencyProperty.UnsetValue))
				return false;

			var diffMode = (bool)values[0];
			var show = (bool)values[1];

			if (diffMode)
				return false;

			return show;
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
