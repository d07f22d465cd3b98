/*
 * Multi-binding converter that picks the device label shown for a call, using the call type passed
 * as the converter parameter. It expects the target device, the connected device and a connected
 * flag, plus an optional availability value. A connected call shows the connected device.
 * Otherwise the label depends on the call type.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using MineTra.Contracts;
using DrameNix.Common.Converters;

namespace QuabeVia.Components.DialBoard
{
    public class ButtonDeviceMultiConverter : CachedMarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Any unset input, as happens while bindings are still resolving, leaves the target
            // value untouched.
            if (values == null || !values.Any() || values.Any(v => v == DependencyProperty.UnsetValue))
            {
                return Binding.DoNothing;
            }

            var callType = (CallType)parameter;

            var targetDevice = (AudioDeviceTarget)values[0];
            var connectedDevice = (AudioDeviceTarget)values[1];
            var connectedSystem = (bool)values[2];
            // The fourth value is optional; without it, availability falls back to NotSet.
            var availableDevices = (values.Length > 3 && values[3] is AudioDeviceAvailable available)
                ? available
                : AudioDeviceAvailable.NotSet;

            switch (callType)
            {
                case CallType.Incoming:
                case CallType.Icom:
                case CallType.Conference:
                case CallType.ClickToMe:
                case CallType.Z5:

                    return !connectedSystem ? targetDevice.ToShortString() : connectedDevice.ToShortString();
                case CallType.External:
                    // External calls show no device until they are connected.
                    return !connectedSystem ? string.Empty : connectedDevice.ToShortString();
                case CallType.Direct:
                    // A Direct call that is not connected shows the target device after
                    // ToAudioDeviceTarget adjusts it for the current availability.
                    return !connectedSystem ? availableDevices.ToAudioDeviceTarget(targetDevice).ToShortString() : connectedDevice.ToShortString();
                default:
                    return  string.Empty;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
