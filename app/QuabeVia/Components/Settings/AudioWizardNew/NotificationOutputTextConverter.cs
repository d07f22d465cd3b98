/*
 * Turns a notification output device into display text. An unresolved binding gives an empty
 * string, null gives "Unavailable" and an adapter gives its Name. Converting back does nothing.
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
            // UnsetValue arrives when the binding path cannot be resolved, so nothing is shown
            // instead of "Unavailable".
            if (value == DependencyProperty.UnsetValue)
            {
                return string.Empty;
            }

            if (value == null)
            {
                return "Unavailable";
            }

            var deviceAdapter = value as WindowAudioDeviceAdapter;
            return deviceAdapter.Name;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
