/*
 * Multi-binding converter that tells whether the audio device target given as the converter
 * parameter is the one in effect, to check one device option. The effective target is chosen in
 * order: values[0], then values[1], then the fallback values[2].
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

using MineTra.Contracts;

using DrameNix.Common.Converters;

namespace QuabeVia.Components.DialBoard.Button
{
    public class SipIntercomDeviceCheckedConverter : CachedMarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Without the fallback in values[2], Binding.DoNothing keeps the current checked
            // state.
            if (values == null || !values.Any() || values[2] == DependencyProperty.UnsetValue)
            {
                return Binding.DoNothing;
            }

            // The converter parameter must be an AudioDeviceTarget. For example, with values[0]
            // unset, values[1] set to target T and parameter T, the result is true.
            var parameterAudioDeviceTarget = (AudioDeviceTarget)parameter;
            var favoriteAudioDeviceTarget = (AudioDeviceTarget)values[2];

            if (values[0] == DependencyProperty.UnsetValue)
            {
                if (values[1] != DependencyProperty.UnsetValue)
                    return (AudioDeviceTarget)values[1] == parameterAudioDeviceTarget;
                else
                    return favoriteAudioDeviceTarget == parameterAudioDeviceTarget;
            }
            else
            {
                return (AudioDeviceTarget)values[0] == parameterAudioDeviceTarget;
            }
        }

        /// <summary>
        /// One-way only; checking an option is not written back through this converter.
        /// </summary>
        public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
