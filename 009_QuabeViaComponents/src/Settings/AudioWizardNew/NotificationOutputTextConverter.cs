/*
 * Turns a bound audio device into display text: an unset binding value gives an empty string, null
 * gives "Unavailable", and anything else is cast to WindowAudioDeviceAdapter and shown by its
 * Name.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Converters;

namespace QuabeVia.Components.Settings.AudioWizardNew
{
    public class NotificationOutputTextConverter : CachedMarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == DependencyProperty.UnsetValue)
            {
                return string.Empty;
            }

            if (value == null)
            {
                return "Unavailable";
            }

            // Any value that is not a WindowAudioDeviceAdapter makes this cast throw.
            var device = (WindowAudioDeviceAdapter)value;

            return device.Name;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
