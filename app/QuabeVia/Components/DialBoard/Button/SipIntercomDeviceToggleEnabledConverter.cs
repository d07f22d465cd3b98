/*
 * Multi-binding converter that decides whether the device toggle is enabled: only when values[0]
 * is null and the latching flag in values[1] is false.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

using DrameNix.Common.Converters;

namespace QuabeVia.Components.DialBoard.Button
{
    public class SipIntercomDeviceToggleEnabledConverter : CachedMarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // When every binding is still unset, the toggle stays enabled instead of being
            // disabled.
            if (values == null || !values.Any() || values.All(v => v == DependencyProperty.UnsetValue))
            {
                return true;
            }

            // values[1] must hold a bool once any binding has a value; for example, null with
            // false gives true, and null with true gives false.
            bool isLatching = (bool)values[1];

            return values[0] == null && !isLatching;
        }

        public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
