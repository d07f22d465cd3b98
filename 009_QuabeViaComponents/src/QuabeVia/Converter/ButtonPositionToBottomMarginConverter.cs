/*
 * Turns a height and an optional boolean flag into a Thickness for a WPF multi-binding. When the
 * flag is false, it returns a fixed top margin. Otherwise it returns a bottom margin scaled from
 * the height and the numeric converter parameter.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using DrameNix.Common.Converters;
using DrameNix.Common.DialPadState;

namespace QuabeVia.Converter
{
    public class ButtonPositionToBottomMarginConverter : CachedMarkupExtension, IMultiValueConverter
    {
        public object Convert(Object[] values, Type targetType, Object parameter, CultureInfo culture)
        {
            // A null values array, any unset source, or a parameter that does not parse as a
            // double leaves the target unchanged.
            if (values == null || 
                values.Any(v => v == DependencyProperty.UnsetValue) ||
                !Double.TryParse(parameter?.ToString(), out double multiplier))
            {
                return Binding.DoNothing;
            }

            var blueToolTubHeight = (double) values[0];

            if (values.Length > 1 && !(bool)values[1])
            {
                return new Thickness(0, 79, 0, 0);
            }

            // For example, height 160 with parameter 2 gives a bottom margin of 160 / 8 * 2 = 40.
            return new Thickness(0, 0, 0, blueToolTubHeight / 8 * multiplier);
        }

        public object[] ConvertBack(Object value, Type[] targetTypes, Object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
