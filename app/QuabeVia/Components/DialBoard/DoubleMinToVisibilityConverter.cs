/*
 * Turns a numeric binding value into Visible when it is above a minimum passed as the converter
 * parameter, and into Hidden otherwise; conversion back is not supported.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using DrameNix.Common.Converters;

namespace QuabeVia.Components.DialBoard
{
    public class DoubleMinToVisibilityConverter : CachedMarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null or unset value, or a parameter that does not parse as a double, leaves the
            // target unchanged.
            if (value is null || value == DependencyProperty.UnsetValue || !double.TryParse(parameter?.ToString(), out var min))
                return Binding.DoNothing;
            
            // Value must be a boxed double for this cast. Subtracting double.Epsilon does not
            // change ordinary values, so 5 with parameter "5" gives Hidden and 6 gives Visible.
            return (double)value - double.Epsilon > min ? Visibility.Visible : Visibility.Hidden;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
