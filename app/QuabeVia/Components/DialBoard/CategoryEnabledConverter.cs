/*
 * Enables a category only when its module is enabled and the hide-external-module flag is off; if
 * either binding is still unset, it leaves the target unchanged.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using DrameNix.Common.Converters;

namespace QuabeVia.Components.DialBoard
{
    public class CategoryEnabledConverter : CachedMarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Any(x => x == DependencyProperty.UnsetValue))
            {
                return Binding.DoNothing;
            }

            bool moduleEnabled = (bool)values[0];
            bool hideExternalModuleEnabled = (bool)values[1];

            // For example, true and false gives true, while true and true gives false.
            return moduleEnabled && !hideExternalModuleEnabled;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
