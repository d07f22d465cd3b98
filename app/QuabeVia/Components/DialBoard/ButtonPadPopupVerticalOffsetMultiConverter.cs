/*
 * Multi-binding converter that computes a popup's vertical offset as the second value minus the
 * first. It returns Binding.DoNothing, leaving the target value unchanged, unless exactly two
 * non-null, set values both parse as doubles. Conversion runs one way only.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using DrameNix.Common.Converters;

namespace QuabeVia.Components.DialBoard
{
    public class
        ButtonPadPopupVerticalOffsetMultiConverter : CachedMarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter,
            CultureInfo culture)
        {
            if (
                values.Length != 2 ||
                values.Any(v => v == null || v == DependencyProperty.UnsetValue)
            )
            {
                return Binding.DoNothing;
            }

            double first;
            double second;

            // Parses each value's ToString() with the current culture rather than the culture
            // argument.
            if (
                double.TryParse(values[0].ToString(), out first) &&
                double.TryParse(values[1].ToString(), out second)
            )
            {
                // For example, values 120 and 40 give -(120 - 40) = -80.
                return -1 * (first - second);
            }

            return Binding.DoNothing;
        }

        public object[] ConvertBack(
            object value, Type[] targetTypes, object parameter, CultureInfo culture) =>
            throw new NotSupportedException();
    }
}
