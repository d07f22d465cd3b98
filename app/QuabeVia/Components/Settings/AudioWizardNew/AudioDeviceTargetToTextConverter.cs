/*
 * Two one-way converters that turn an AudioDeviceTarget into display text: one gives full names
 * and the other gives three-letter codes. A value that is not an AudioDeviceTarget yields null.
 * Any target outside the three named cases falls back to the enum's own name. Passing the exact
 * string "toUpper" as the converter parameter uppercases the result with invariant culture, and
 * ConvertBack leaves the source unchanged.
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
            AudioDeviceTarget deviceTarget;

            if (value is AudioDeviceTarget target)
            {
                deviceTarget = target;
            }
            else
            {
                return null;
            }

            string text;

            switch (deviceTarget)
            {
                case AudioDeviceTarget.Microphone:
                    text = "Microphone";
                    break;
                case AudioDeviceTarget.LeftHandset:
                    text = "Left Handset";
                    break;
                case AudioDeviceTarget.RightHandset:
                    text = "Right Handset";
                    break;
                default:
                    text = deviceTarget.ToString();
                    break;
            }

            // Example: LeftHandset with parameter "toUpper" returns "LEFT HANDSET", and without it
            // returns "Left Handset". Any other parameter is ignored.
            if (object.Equals(parameter, "toUpper"))
            {
                return text.ToUpperInvariant();
            }

            return text;

        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }

    }

    /// <summary>
    /// Short-code variant. Its codes are already uppercase, so "toUpper" only affects the enum-name
    /// fallback.
    /// </summary>
    public class AudioDeviceTargetToShortTextConverter : CachedMarkupExtension, IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            AudioDeviceTarget deviceTarget;

            if (value is AudioDeviceTarget target)
            {
                deviceTarget = target;
            }
            else
            {
                return null;
            }

            string text;

            switch (deviceTarget)
            {
                case AudioDeviceTarget.Microphone:
                    text = "MIC";
                    break;
                case AudioDeviceTarget.LeftHandset:
                    text = "LHS";
                    break;
                case AudioDeviceTarget.RightHandset:
                    text = "RHS";
                    break;
                default:
                    text = deviceTarget.ToString();
                    break;
            }

            if (object.Equals(parameter, "toUpper"))
            {
                return text.ToUpperInvariant();
            }

            return text;

        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }

    }
}
