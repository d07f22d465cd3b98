/*
 * Maps a bound flag to a caption: true gives "Conference", false gives "Transfer", and null or
 * unset gives an empty string; converting back leaves the source untouched.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using DrameNix.Common.Converters;

namespace C9CallTypes.Pbx.Wpf.Converters
{
    public class ConferenceTextConverter : CachedMarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null || value == DependencyProperty.UnsetValue) return string.Empty;

            // A non-null value that is not a bool makes this cast throw.
            return (bool)value ? "Conference" : "Transfer";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
