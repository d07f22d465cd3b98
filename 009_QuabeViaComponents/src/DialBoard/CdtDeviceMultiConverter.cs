using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using DrameNix.Common.Converters;
using QuabeVia.Components.Cdt;
using MineTra.Contracts;

namespace QuabeVia.Components.DialBoard
{
    /// <summary>
    /// Picks the short device label for a CDT button. Values: 0 audio device, 1 mute, 2 CDT state,
    /// 3 display device, optional 4 online, optional 5 zeroth device.
    /// </summary>
    public class CdtDeviceMultiConverter : CachedMarkupExtension, IMultiValueConverter
    {

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || !values.Any() || values[2] == DependencyProperty.UnsetValue || values[3] == DependencyProperty.UnsetValue)
            {
                return Binding.DoNothing;
            }

            var state = (C9StateMachine.CdtState)values[2];

            // The online flag is optional; if it is missing or not a bool, the panel is treated as
            // offline.
            bool isOnline = values.Length >= 5 && values[4] is bool p && p;

            // For CDT units show FWD if the panel is online and idle. If not, device conversion flows through.
            if (isOnline && state.IsIdle)
            {
                return "FWD";
            }

            var displayDevice = (AudioDeviceTarget)values[3];

            // When there is a zeroth value available pass it if there is no other state info
            if (values.Length == 6 && values[5] is AudioDeviceTarget zerothValue1)
            {
                return zerothValue1.ToShortString();
            }
            
            //If no value is specified for state, device or mute, show the device
            if (values.Take(3).Any(x => x == DependencyProperty.UnsetValue))
            {
                return displayDevice.ToShortString();
            }

            var audioDevice = (AudioDeviceTarget)values[0];
            var mute = (bool)values[1];

            // On hold, a muted line shows the display device; otherwise it shows the device that
            // carries the audio.
            if (state.IsIHold || state.IsAllHold)
            {
                return mute ? displayDevice.ToShortString() : audioDevice.ToShortString();
            }

            if (state.IsIdle)
            {
                return displayDevice.ToShortString();
            }

            // While the line is active, the display device is the fallback only when no audio
            // device is selected.
            if (audioDevice != AudioDeviceTarget.NoSelection)
            {
                return audioDevice.ToShortString();
            }

            return displayDevice.ToShortString();
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
