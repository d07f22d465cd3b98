/*
 * Builds a display element key from a prefix and a button position for a multi-binding. The prefix
 * is the converter parameter, followed by a button index that is offset by 8 in the second half of
 * a duo row.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace QuabeVia.Components.ButtonBoard.CloudHub.VirtualCloubHubConverters
{
    public class CloudHubDisplayRowConverter : DrameNix.Common.Converters.CachedMarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // A binding that is still unset, or has no values, leaves the target unchanged.
            if (values == null || !values.Any() || values.Any(v => v == DependencyProperty.UnsetValue))
            {
                return Binding.DoNothing;
            }

            var button = parameter ?.ToString();
            var btnindex = (int)values[0];
            var duoindex = (int)values[1];
            // For example, parameter "Btn" with button 3 and duo 0 gives "Btn3". With duo 1 it
            // gives "Btn11", and any nonzero duo adds 8. A null parameter gives only the number.
            return button + ((duoindex == 0 ? btnindex : 8 + btnindex).ToString());
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
