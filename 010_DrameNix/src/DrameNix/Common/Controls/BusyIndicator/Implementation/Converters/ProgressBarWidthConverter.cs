/*
 * Multi-binding converter that takes two double inputs and returns the larger of them; it converts
 * one way only.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace DrameNix.Common.Controls.BusyIndicator.Implementation.Converters
{
    public class ProgressBarWidthConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Both values are unboxed straight to double, so each binding must supply a double; an
            // unset or non-double value throws InvalidCastException.
            var maxWidth = (double) values[0];
            var currentPercentage = (double) values[1];

            return Math.Max(maxWidth, currentPercentage);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Throwing here means the multi-binding cannot push values back to its sources.
            throw new NotSupportedException();
        }
    }
}
