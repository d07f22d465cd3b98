using DrameNix.Common.Converters;
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace QuabeVia.Converter
{
    /// <summary>
    /// Converts SearchAreaHeight, ButtonHeight, index of the selectedItem of the listbox, count of listbox to height of the last item in listbox that is still completely shown
    /// </summary>
    public class SearchItemHeightMultiConverter : CachedMarkupExtension, IMultiValueConverter
    {
        /// <summary>
        /// Expects [searchAreaHeight, buttonHeight, selectedIndex, itemCount]; null index or count
        /// is treated as 0.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Any(x => x == DependencyProperty.UnsetValue))
                return Binding.DoNothing;

            double searchAreaHeight = (double)values[0];
            double buttonHeight = (double)values[1];
            int selectedItemIndex = (int)(values[2] ?? 0);
            int listBoxCount = (int)(values[3] ?? 0);

            // Example: area 300 and button 40 give 7.5, rounded to 8 visible rows (Math.Round uses
            // banker's rounding, so 6.5 becomes 6).
            double visibleItemsCount = Math.Round(searchAreaHeight / buttonHeight, 0);

            // Near the top the offset grows with the index: index 3, height 40 gives 120.
            if (selectedItemIndex <= visibleItemsCount / 2)
                return selectedItemIndex * buttonHeight;

            // Short list: with 8 visible rows and 3 items, (8 - 3) * 40 = 200.
            if (listBoxCount <= visibleItemsCount / 2)
                return (visibleItemsCount - listBoxCount) * buttonHeight;

            // Otherwise the selection stays centred: 8 / 2 * 40 = 160.
            return visibleItemsCount / 2 * buttonHeight;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
