/*
 * Enables a delete button only when a page index, a page count and a visibility flag all parse,
 * and the index exceeds the count while the flag is true.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using DrameNix.Common.Converters;

namespace QuabeVia.Components.Community.Pagination
{
    public class DeleteButtonEnabledMultiConverter : CachedMarkupExtension, IMultiValueConverter
    {
        #region Methods

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Any unset binding value disables the button instead of leaving the target unchanged.
            if (values.Any(x => x == DependencyProperty.UnsetValue))
                return false;

            int selectedPageIndex, pageCount;
            bool pageFormVisible;
            if (!int.TryParse(System.Convert.ToString(values[0]), out selectedPageIndex) || !int.TryParse(System.Convert.ToString(values[1]), out pageCount) || !bool.TryParse(System.Convert.ToString(values[2]), out pageFormVisible))
                return false;
            // For example, index 5 with count 4 and visible true gives true, while index 4 gives
            // false.
            return selectedPageIndex > pageCount && pageFormVisible;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
