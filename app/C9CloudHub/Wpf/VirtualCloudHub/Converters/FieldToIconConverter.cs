/*
 * Looks up an application resource for the icon in the selected slot. The resource key is the part
 * of the Icon enum name before the first underscore. Icon.None gives null.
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
    public class FieldToIconConverter : CachedMarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Any(v => v == null || v == DependencyProperty.UnsetValue) || parameter == null) return Binding.DoNothing;

            // which icon is set?
            var iconEnum = (Icon) values[0].GetReflectedField<byte[]>(parameter.ToString())[int.Parse(values[1].ToString())];

            if (iconEnum == Icon.None) return null;

            // Example: a name A_B_C splits into A, B and C, so the key is A. A name with no
            // underscore is used whole, since Split returns at least one element.
            var name = iconEnum.ToString().Split('_');
            if (name.Length <= 0) return null;

            // FindResource throws when no resource has this key.
            return Application.Current.FindResource(name[0]);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
