/*
 * Shows a device error marker: returns Visible when the selected audio device is not in the Usable
 * state, and Collapsed otherwise. The values are read by position, so the multi-binding must
 * supply the device first, then the headset, handset and speaker modes.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using MineTra.Contracts;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Converters;

namespace QuabeVia.Components.CallWell
{
    public class DeviceErrorConverter : CachedMarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Any unset value, which WPF passes while a binding has not resolved, hides the marker
            // instead of failing the casts below.
            if (values == null || values.Any(v => v == DependencyProperty.UnsetValue))
            {
                return Visibility.Collapsed;
            }

            var device = (AudioDeviceTarget)values[0];

            var headset = (DeviceUsableMode)values[1];
            var handset = (DeviceUsableMode)values[2];
            var speaker = (DeviceUsableMode)values[3];

            if (device == AudioDeviceTarget.Headset)
            {
                return headset == DeviceUsableMode.Usable 
                    ? Visibility.Collapsed 
                    : Visibility.Visible;
            }

            if (device == AudioDeviceTarget.Speaker)
            {
                return speaker == DeviceUsableMode.Usable 
                    ? Visibility.Collapsed 
                    : Visibility.Visible;
            }

            if (device == AudioDeviceTarget.Handset)
            {
                return handset == DeviceUsableMode.Usable 
                    ? Visibility.Collapsed 
                    : Visibility.Visible;
            }

            // Any other device value also hides the marker.
            return Visibility.Collapsed;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // The converter is one-way only, so a two-way binding that pushes back throws here.
            throw new NotSupportedException();
        }
    }
}
