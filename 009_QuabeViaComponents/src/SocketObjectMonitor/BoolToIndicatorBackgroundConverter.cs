/*
 * Binding converter for an indicator background: true gives the application's NegativeBrush
 * resource, while false or null gives PositiveBrush.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using DrameNix.Common.Converters;
using C9Theme;

namespace QuabeVia.Components.SocketObjectMonitor
{
    public class BoolToIndicatorBackgroundConverter : CachedMarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A non-null value that is not a bool throws InvalidCastException at this cast.
            if(value != null && (bool)value)
            {
                return Application.Current.FindResource(MetroPalette.NegativeBrush);
            }
            return Application.Current.FindResource(MetroPalette.PositiveBrush);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only one-way use is supported; DoNothing leaves the source unchanged.
            return Binding.DoNothing;
        }
    }
}
