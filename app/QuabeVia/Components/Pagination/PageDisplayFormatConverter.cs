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
            // An unresolved binding shows an empty label rather than "Page ".
            if (values == null || values.Any(v => v == DependencyProperty.UnsetValue))
            {
                return string.Empty;
            }

            var name = values[0];
            var number = values[1];

            // A name that is null or empty falls back to "Page {number}"; a whitespace name is
            // shown unchanged.
            if (name != null && !String.IsNullOrEmpty(name.ToString()))
            {
                return name;
            }

            return $"Page {number}";
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
