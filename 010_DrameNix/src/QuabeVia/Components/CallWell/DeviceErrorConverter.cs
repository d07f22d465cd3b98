/*
 * Decides whether a device-error indicator is shown for one audio device. It does this in a
 * multi-binding that combines the device target with the usable modes of the left handset,
 * microphone and right handset. The indicator is visible only when the selected device's mode is
 * something other than Available. An unresolved binding or an unmatched target hides it.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Converters;
using MineTra.Contracts;

namespace QuabeVia.Components.CallWell
{
    public class DeviceErrorConverter : CachedMarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Any binding that is still unresolved (UnsetValue) hides the indicator before any
            // cast is attempted.
            if (values == null || values.Any(v => v == DependencyProperty.UnsetValue))
            {
                return Visibility.Collapsed;
            }

            // The multi-binding must supply values in this order: target, left handset,
            // microphone, right handset. Example: target RHS with the right handset not Available
            // gives Visible, even when the other two are Available.
            var audioDeviceTarget = (AudioDeviceTarget)values[0];
            var leftHandsetUsableMode = (DeviceUsableMode)values[1];
            var microphoneUsableMode = (DeviceUsableMode)values[2];
            var rightHandsetUsableMode = (DeviceUsableMode)values[3];

            if (audioDeviceTarget == AudioDeviceTarget.LHS)
            {
                return leftHandsetUsableMode == DeviceUsableMode.Available ? Visibility.Collapsed : Visibility.Visible;
            }
            else if (audioDeviceTarget == AudioDeviceTarget.RHS)
            {
                return rightHandsetUsableMode == DeviceUsableMode.Available ? Visibility.Collapsed : Visibility.Visible;
            }
            else if (audioDeviceTarget == AudioDeviceTarget.Mic)
            {
                return microphoneUsableMode == DeviceUsableMode.Available ? Visibility.Collapsed : Visibility.Visible;
            }

            // Targets other than LHS, RHS and Mic, such as None, show no error.
            return Visibility.Collapsed;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // One-way only; a two-way binding would throw here.
            throw new NotSupportedException();
        }
    }
}
