/*
 * Turns an audio device target into its full display name, and returns null for anything that is
 * not a target.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using MineTra.Contracts;
using DrameNix.Common.Converters;

namespace QuabeVia.Components.Settings.AudioWizardNew
{
    public class AudioDeviceTargetToTextConverter : CachedMarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            AudioDeviceTarget audioDeviceTarget;
            if (value is AudioDeviceTarget target)
            {
                audioDeviceTarget = target;
            }
            else
            {
                return null;
            }

            // Targets outside the three devices fall back to the enum member's name.
            var targetText = audioDeviceTarget switch
            {
                AudioDeviceTarget.Mic => "Microphone",
                AudioDeviceTarget.LHS => "Left Handset",
                AudioDeviceTarget.RHS => "Right Handset",
                _ => audioDeviceTarget.ToString(),
            };

            // Only the exact parameter string "toUpper" uppercases, using the invariant culture,
            // e.g. LHS gives "LEFT HANDSET"; any other parameter leaves the text as mapped.
            return Equals(parameter, "toUpper") ? targetText.ToUpperInvariant() : targetText;
        }

        // No converting back
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // DoNothing makes a two-way binding skip the update to the source instead of failing.
            return Binding.DoNothing;
        }
    }
}
