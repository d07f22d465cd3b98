/*
 * Multi-value converter that ANDs its bound values into one boolean. Binding back is not
 * supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace DrameNix.Common.Converters
{
    public class BooleanAndMultiValueConverter : CachedMarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values != null)
            {
                // Any non-bool value, including null or an unset value, counts as false. An empty
                // array gives true.
                return Array.TrueForAll(values, b => b is bool && (bool) b);
            }

            return false;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
