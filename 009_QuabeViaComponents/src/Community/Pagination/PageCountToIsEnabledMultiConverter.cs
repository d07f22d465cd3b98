/*
 * Enables a control only while a page number is below the page count, so 2 of 5 is enabled and 5
 * of 5 is not.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using DrameNix.Common.Converters;

namespace QuabeVia.Components.Community.Pagination
{
    public class PageCountToIsEnabledMultiConverter : CachedMarkupExtension, IMultiValueConverter
    {
        #region Methods

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Unset values return Binding.DoNothing, which keeps the current target value, while
            // values that don't parse disable the control.
            if (values.Any(x => x == DependencyProperty.UnsetValue))
                return Binding.DoNothing;

            int pageNumber, pageCount;
            if (!int.TryParse(System.Convert.ToString(values[0]), out pageNumber) || !int.TryParse(System.Convert.ToString(values[1]), out pageCount))
                return false;
            return pageNumber < pageCount;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
