/*
 * Value converter, derived from CachedMarkupExtension, that maps a boolean to an application brush
 * resource for an indicator background.
 */
using System;
using System.Windows;
using System.Windows.Data;
using DrameNix.Common.Converters;
using C9Theme;

namespace QuabeVia.Components.SocketObjectMonitor
{
	public class BoolToIndicatorBackgroundConverter : CachedMarkupExtension, IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// Null or false fall through to the positive brush and true picks the negative brush;
			// a non-boolean value fails the cast.
			if (value != null && (bool)value)
				return Application.Current.FindResource(MetroPalette.NegativeBrush);
			return Application.Current.FindResource(MetroPalette.PositiveBrush);
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// One-way only: Binding.DoNothing leaves the source untouched.
			return Binding.DoNothing;
		}
	}
}
