/*
 * Computes the height of the search results area so that it grows with the results but stays
 * within the space available. Expected inputs are the total height, the height of one button, the
 * forward result count and the reverse result count.
 */
using DrameNix.Common.Converters;
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace QuabeVia.Converter
{
    /// <summary>
    /// A specialized converter for scaling the dial pad search results
    /// </summary>
    public class SearchItemHeightMultiConverter : CachedMarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // If any binding is unresolved, the target keeps its current value and nothing is
            // computed.
            if (values.Any(x => x == DependencyProperty.UnsetValue))
            {
                return Binding.DoNothing;
            }

            double totalAvailableHeight = (double)values[0];
            double buttonHeight = (double)values[1];

            // A null count is treated as zero. A non-int value would fail the cast.
            int listCount = (int)(values[2] ?? 0);
            int reverseListCount = (int)(values[3] ?? 0);

            // Example: 410 / 40 = 10.25, which rounds to 10 buttons, with half being 5. Math.Round
            // rounds midpoints to even, so 2.5 becomes 2.
            double maxUsable = Math.Round(totalAvailableHeight / buttonHeight, 0);

            // Example with 40-pixel buttons and maxUsable 10: listCount 3 gives 120. listCount 8
            // with reverseListCount 2 gives (10 - 2) * 40 = 320. If both counts are above 5, the
            // result is 5 * 40 = 200.
            if (listCount <= maxUsable / 2)
            {
                return (listCount) * buttonHeight;
            }
            else if (reverseListCount <= maxUsable / 2)
            {
                return (maxUsable - reverseListCount) * buttonHeight;
            }
            else
            {
                return ((maxUsable / 2) * buttonHeight);
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Only one-way use is supported. Converting back always throws.
            throw new NotSupportedException();
        }
    }
}
