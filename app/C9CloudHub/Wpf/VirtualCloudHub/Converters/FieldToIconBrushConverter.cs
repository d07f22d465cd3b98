/*
 * Picks a brush for one icon slot. The byte array field named by the parameter is read from
 * values[0], indexed by values[1] parsed as an int, and the byte is cast to Icon. Icon names
 * containing "_blue_" or "_red_" get the matching CloudHub brush. Any other icon, including
 * Icon.None, gets the theme foreground brush.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using DrameNix.Common.Converters;
using C9Theme;
using static C9CloudHub.Contracts.CloudHubSettings;

namespace C9CloudHub.Wpf.VirtualCloudHub.Converters
{
    public class FieldToIconBrushConverter : CachedMarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Any null or unset value, or a null parameter, leaves the target unchanged.
            if (values == null || values.Any(v => v == null || v == DependencyProperty.UnsetValue) ||
                parameter == null) return Binding.DoNothing;

            // which icon is set?
            var iconEnum = (Icon) values[0].GetReflectedField<byte[]>(parameter.ToString())[int.Parse(values[1].ToString())];

            if (iconEnum == Icon.None) return Application.Current.FindResource(MetroPalette.ForegroundBrush);

            // The name test ignores case, and blue is checked first, so a name containing both
            // gets blue. The Colors entry, cast to int, is the index into CloudHubBrushes.Brushes.
            if (iconEnum.ToString().ToLowerInvariant().Contains("_blue_"))
                return CloudHubBrushes.Brushes[(int) Colors[Color.BLUE]];

            if (iconEnum.ToString().ToLowerInvariant().Contains("_red_"))
                return CloudHubBrushes.Brushes[(int) Colors[Color.RED]];

            return Application.Current.FindResource(MetroPalette.ForegroundBrush);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
