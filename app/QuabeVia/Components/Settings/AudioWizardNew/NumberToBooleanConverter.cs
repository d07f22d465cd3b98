/*
 * Yields true only for a number greater than zero: 0.5 gives true, while 0, negative numbers, NaN,
 * null and an unresolved binding give false. The value must be a boxed double.
 */
using System;
using System.Windows;
using System.Windows.Data;
using DrameNix.Common.Converters;

namespace QuabeVia.Components.Settings.AudioWizardNew
{
    public class NumberToBooleanConverter : CachedMarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            if (value == null || value == DependencyProperty.UnsetValue)
            {
                return false;
            }

            return !double.IsNaN((double)value) && (double)value - 0d > double.Epsilon;
        }

        // No converting back
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }


}
