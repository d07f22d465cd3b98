/*
 * Turns a packet into a JSON string for WPF bindings. If a converter parameter is given, a dotted
 * path of fields is first followed from the bound value to reach the packet. Recognised packet
 * types are wrapped in a simplified object before serialization, and any other value is serialized
 * as it is. Converting back never writes anything to the source.
 */
using C9CloudHub.Contracts.Packets;
using DrameNix.Common.Automation;
using DrameNix.Common.Converters;
using Newtonsoft.Json;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace C9CloudHub.Wpf.VirtualCloudHub.Converters
{
    class CloudHubUsbDataPacketToSimplifiedJsonConverter : CachedMarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null and unset values get this fixed text instead of JSON.
            if (value == null || value == DependencyProperty.UnsetValue)
                return "Not an Object";

            object target;
            // With a parameter such as "A.B", the field B of field A is shown. A missing field or
            // a null link yields null, which Json.NET serializes as "null".
            if (parameter == null)
                target = value;
            else 
                target = UsbPacketExtensions.GetReflectedField<object>(value, parameter.ToString());

            // Each branch picks the simplified wrapper for one packet type. The checks run top to
            // bottom, and the first match returns.
            if (target is LedDataUsbPacket)
            {
                var packet = (LedDataUsbPacket)target;

                var simplePacket = new CloudHubLedSimplifiedUsbPacket(packet);

                return JsonConvert.SerializeObject(simplePacket);
            }

            if (target is RowUsbPacket)
            {
                var packet = (RowUsbPacket) target;

                var simplePacket = new CloudHubDisplayRowSimplifiedUsbPacket(packet);

                return JsonConvert.SerializeObject(simplePacket);
            }

            if (target is SimpleCallWellUsbPacket)
            {
                var packet = (SimpleCallWellUsbPacket)target;

                // Call-well packets reuse the same simplified row wrapper as RowUsbPacket.
                var simplePacket = new CloudHubDisplayRowSimplifiedUsbPacket(packet);

                return JsonConvert.SerializeObject(simplePacket);
            }

            if (target is VolumeUsbPacket)
            {
                var packet = (VolumeUsbPacket)target;

                var simplePacket = new CloudHubDisplayRowSimplifiedVolumeUsbPacket(packet);

                return JsonConvert.SerializeObject(simplePacket);
            }

            if (target is HistoryButtonUsbPacket)
            {
                var packet = (HistoryButtonUsbPacket)target;

                var simplePacket = new CloudHubDisplayButtonSimplifiedUsbPacket(packet);

                return JsonConvert.SerializeObject(simplePacket);
            }

            if (target is ButtonUsbPacket)
            {
                var packet = (ButtonUsbPacket)target;

                // Both button packet kinds share the blinking-button simplified form.
                var simplePacket = new CloudHubDisplayBlinkingButtonSimplifiedUsbPacket(packet);

                return JsonConvert.SerializeObject(simplePacket);
            }

            if (target is ButtonSimpleUsbPacket)
            {
                var packet = (ButtonSimpleUsbPacket)target;

                var simplePacket = new CloudHubDisplayBlinkingButtonSimplifiedUsbPacket(packet);

                return JsonConvert.SerializeObject(simplePacket);
            }

            // Unrecognised types fall through to plain serialization of the whole object.
            return JsonConvert.SerializeObject(target);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Binding.DoNothing makes the binding engine skip updating the source.
            return Binding.DoNothing;
        }
    }
}
