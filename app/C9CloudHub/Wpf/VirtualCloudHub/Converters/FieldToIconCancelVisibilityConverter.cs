/*
 * Shows an element only when the icon in the selected slot has an enum name ending in "_mute",
 * ignoring case. The slot is read as in the other icon converters: a byte array field on
 * values[0], named by the parameter, indexed by values[1] parsed as an int.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using DrameNix.Common.Converters;
using static C9CloudHub.Contracts.CloudHubSettings;

namespace C9CloudHub.Wpf.VirtualCloudHub.Converters
{
    public class FieldToIconCancelVisibilityConverter : CachedMarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Any(v => v == null || v == DependencyProperty.UnsetValue) ||
                parameter == null) return Binding.DoNothing;

            // which icon is set?
            var iconEnum = (Icon) values[0].GetReflectedField<byte[]>(parameter.ToString())[int.Parse(values[1].ToString())];

            // All other icons give Collapsed rather than Hidden, so the element takes no layout
            // space.
            if (iconEnum.ToString().ToLowerInvariant().EndsWith("_mute")) return Visibility.Visible;

            return Visibility.Collapsed;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
