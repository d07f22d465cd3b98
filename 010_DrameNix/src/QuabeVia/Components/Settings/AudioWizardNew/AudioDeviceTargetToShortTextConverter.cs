/*
 * Turns an audio device target into a short label for display, and returns null for anything that
 * is not a target.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using MineTra.Contracts;
using DrameNix.Common.Converters;

namespace QuabeVia.Components.Settings.AudioWizardNew
{
    public class AudioDeviceTargetToShortTextConverter : CachedMarkupExtension, IValueConverter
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

            // Unlisted targets fall back to the enum member's name, e.g. None gives "None".
            var targetText = audioDeviceTarget switch
            {
                AudioDeviceTarget.Mic => "MIC",
                AudioDeviceTarget.LHS => "LHS",
                AudioDeviceTarget.RHS => "RHS",
                _ => audioDeviceTarget.ToString(),
            };

            // Only the exact, case-sensitive parameter "toUpper" uppercases the text; the mapped
            // labels are already uppercase, so it changes only fallback names.
            return Equals(parameter, "toUpper") ? targetText.ToUpperInvariant() : targetText;
        }

        // No converting back
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
