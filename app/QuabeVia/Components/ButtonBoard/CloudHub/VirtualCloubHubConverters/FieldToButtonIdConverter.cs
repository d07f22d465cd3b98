/*
 * Builds an identifier string for a display button from a multi-binding. It reads the button's
 * number from the packet by reflection, converts it to zero-based, and appends the second bound
 * value. The helper extension walks a dot-separated path of public fields.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using C9CloudHub.Contracts.Packets;

namespace QuabeVia.Components.ButtonBoard.CloudHub.VirtualCloubHubConverters
{
    public static class UsbPacketExtensions
    {
        public static T GetReflectedField<T>(this object target, string field)
        {
            // Each path segment names a public field on the current object, so "A.B" reads A and
            // then reads B from A's value.
            var path = field.Split('.');
            var parent = target;
            foreach (var f in path)
            {
                // A null anywhere along the path, or a missing field name, yields default(T)
                // instead of throwing.
                if (parent == null) return default(T);
                var fieldInfo = parent.GetType().GetFields().FirstOrDefault(lf => lf.Name == f);
                if (fieldInfo != null)
                {
                    parent = fieldInfo.GetValue(parent);
                }
                else
                {
                    return default(T);
                }
            }

            // Unboxing requires the field's exact type: a byte field read as int throws
            // InvalidCastException.
            return (T)parent;
        }
    }
    public class FieldToButtonIdConverter : DrameNix.Common.Converters.CachedMarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Any(x => x == DependencyProperty.UnsetValue) || values[0] == null || values[1] == null)
            {
                return Binding.DoNothing;
            }

            // Any packet type not listed below leaves btn at 0.
            int btn = 0;
            if (values[0] is ButtonUsbPacket)
                btn = (((ButtonUsbPacket)values[0]).GetReflectedField<byte>("ButtonNumber")) - 1;
            if (values[0] is ButtonSimpleUsbPacket)
                btn = (((ButtonSimpleUsbPacket)values[0]).GetReflectedField<byte>("ButtonNumber")) - 1;
            if (values[0] is HistoryButtonUsbPacket)
                btn = (((HistoryButtonUsbPacket)values[0]).GetReflectedField<byte>("ButtonNumber")) - 1;

            // For example, ButtonNumber 5 with second value "1" gives "CloudHubDisplay 4 1".
            return $"CloudHubDisplay {btn} {values[1]}";
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
