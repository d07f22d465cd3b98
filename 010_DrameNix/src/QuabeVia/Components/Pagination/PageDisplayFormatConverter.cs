/*
 * One-way WPF multi-value converter that builds a page caption from a name in values[0] and a
 * number in values[1]. A non-empty name is returned unchanged; otherwise the result is "Page N".
 * ConvertBack throws.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using DrameNix.Common.Converters;

namespace QuabeVia.Components.Pagination
{
    public class PageDisplayFormatConverter : CachedMarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Any unresolved binding, marked by UnsetValue, yields an empty caption instead of a
            // partial one.
            if (values == null || values.Any(v => v == DependencyProperty.UnsetValue))
                return string.Empty;

            var pageName = values[0];
            var pageNumber = values[1];

            // For example, a null name with number 4 gives "Page 4".
            if (pageName != null && !String.IsNullOrEmpty(pageName.ToString()))
            {
                return pageName;
            }

            return String.Format("Page {0}", pageNumber);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
