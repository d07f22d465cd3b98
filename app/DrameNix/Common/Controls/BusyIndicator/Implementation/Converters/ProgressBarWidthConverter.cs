/*
 * Multi-value converter yielding the larger of two doubles, e.g. 120 and 40 give 120. Both values
 * must be boxed doubles, or the casts throw; converting back is not supported.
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
            var actualWidth = (double)values[0];
            var trailSize = (double)values[1];

            return Math.Max(actualWidth, trailSize);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
