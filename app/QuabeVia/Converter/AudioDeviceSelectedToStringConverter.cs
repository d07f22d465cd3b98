/*
 * Formats the label for an audio device choice from an AudioDeviceAvailable and an
 * AudioDeviceTarget. The default entry wraps the target's long string in "Default (...)". Mic and
 * handset entries show the long string of the target derived through ToAudioDeviceTarget.
 */
using MineTra.Contracts;
using System;
using System.Globalization;
using System.Windows.Data;
using DrameNix.Common.Converters;

namespace QuabeVia.Converter
{
    public class AudioDeviceSelectedToStringConverter : CachedMarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            AudioDeviceAvailable availability;
            AudioDeviceTarget target;
            object item = values[0];
            // Either value having the wrong type yields an empty string instead of an exception,
            // so an incomplete binding displays nothing.
            if (item is AudioDeviceAvailable)
            {
                availability = (AudioDeviceAvailable)item;
            }
            else
            {
                return String.Empty;
            }

            item = values[1];
            if (item is AudioDeviceTarget)
            {
                target = (AudioDeviceTarget)item;
            }
            else
            {
                return String.Empty;
            }

            switch (availability)
            {
                case AudioDeviceAvailable.Default:
                    return $"Default ({target.ToLongString()})";
                case AudioDeviceAvailable.Mic:
                case AudioDeviceAvailable.LeftHandset:
                case AudioDeviceAvailable.RightHandset:
                    // The displayed target is derived from the availability and the bound target,
                    // not taken directly from the bound target.
                    AudioDeviceTarget presentationTarget = availability.ToAudioDeviceTarget(target);
                    return presentationTarget.ToLongString();
                // Availability values without a case also produce an empty string.
                default:
                    return String.Empty;
            }
        }

        public object[] ConvertBack(Object value, Type[] targetTypes, Object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
