/*
 * Works out the short audio-device text shown on a call button, from multi-bound values and the
 * call type passed as the converter parameter. It converts one way only: ConvertBack throws.
 */
using MineTra.Contracts;
using DrameNix.Common.Converters;
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace QuabeVia.Components.DialBoard
{
    public class ButtonDeviceMultiConverter : CachedMarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // While any source is unset, returning Binding.DoNothing keeps the target's current
            // value instead of showing a half-resolved result.
            if (values is null || !values.Any() || values.Any(v => v == System.Windows.DependencyProperty.UnsetValue))
            {
                return Binding.DoNothing;
            }

            // The parameter must be a CallType. The values come in this order: dial-pad device,
            // active device, call-active flag, and an optional availability.
            var callType = (CallType)parameter;
            var dialPadDevice = (AudioDeviceTarget) values[0];
            var activeDevice = (AudioDeviceTarget) values[1];
            var isCallActive = (bool) values[2];
            // A missing fourth value, or one of another type, falls back to DialPad.
            var availableDevice = values.Length > 3 && values[3] is AudioDeviceAvailable available ? available : AudioDeviceAvailable.DialPad;

            switch (callType)
            {
                case CallType.Private:
                case CallType.Intercom:
                case CallType.TvAudio:
                case CallType.AudioBroadcast:
                case CallType.HootIntercom:
                    // These types show the active device during a call and the dial-pad device
                    // otherwise.
                    return isCallActive ? activeDevice.ToShortString() : dialPadDevice.ToShortString();
                case CallType.Conference:
                    // An idle conference button shows no device.
                    return isCallActive ? activeDevice.ToShortString() : string.Empty;
                case CallType.Hoot:
                    // An idle hoot maps its availability to a device through ToAudioDeviceTarget,
                    // using the dial-pad device as input.
                    return isCallActive ? activeDevice.ToShortString() : availableDevice.ToAudioDeviceTarget(dialPadDevice).ToShortString();
            }

            // Call types not listed above show no device text.
            return string.Empty;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
