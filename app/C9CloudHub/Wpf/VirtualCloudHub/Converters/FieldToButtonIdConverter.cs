/*
 * Builds a text key "CloudHubDisplay {id} {second value}" from a button packet in values[0] and
 * any second bound value. The id is the packet's ButtonNumber field, read by reflection, minus
 * one.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using DrameNix.Common.Converters;

namespace C9CloudHub.Wpf.VirtualCloudHub.Converters
{
    public class FieldToButtonIdConverter : CachedMarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // While either value is null or unset, the target keeps its current value.
            if (values.Any(x => x == DependencyProperty.UnsetValue) || values[0] == null || values[1] == null) return Binding.DoNothing;

            // Packets of other types keep id 0. Example: ButtonNumber 3 and a second value Label
            // give "CloudHubDisplay 2 Label". ButtonNumber 0 gives -1 because the byte is widened
            // to int before subtracting.
            var id = 0;

            if (values[0] is Contracts.Packets.ButtonUsbPacket) id = ((Contracts.Packets.ButtonUsbPacket)values[0]).GetReflectedField<byte>("ButtonNumber") - 1;

            if (values[0] is Contracts.Packets.ButtonSimpleUsbPacket) id = ((Contracts.Packets.ButtonSimpleUsbPacket)values[0]).GetReflectedField<byte>("ButtonNumber") - 1;

            if (values[0] is Contracts.Packets.HistoryButtonUsbPacket) id = ((Contracts.Packets.HistoryButtonUsbPacket)values[0]).GetReflectedField<byte>("ButtonNumber") - 1;

            return $"CloudHubDisplay {id} {values[1]}";
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
