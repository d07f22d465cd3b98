/*
 * Picks the short device text shown on a CDT speed-dial button from six bound values: the
 * extension device at index 0, the matched device at 1, the matched CDT extension at 2, an
 * optional zeroth device at 4 and the match mute flag at 5. When there is no match, the mute flag
 * chooses between the two devices; when there is a match, a zeroth value wins, and otherwise the
 * match's own audio device type is shown.
 */
using MineTra.Contracts;
using DrameNix.Common.Converters;
using DrameNix.Common.DialPadState;
using QuabeVia.Components.Cdt;
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace QuabeVia.Components.DialBoard
{
    public class CdtSpeedDialDeviceMultiConverter : CachedMarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Any of the four required values still unset, or fewer than six values, leaves the
            // target unchanged; index 3 is not checked.
            if (values == null || !values.Any() || values.Length < 6
                || new[] { values[0], values[1], values[2], values[5] }.Contains(DependencyProperty.UnsetValue))
            {
                return Binding.DoNothing;
            }

            var match = (ICdtExtensionAppearanceModel)values[2];
            var matchMute = (bool)values[5];
            var matchDevice = (AudioDeviceTarget)values[1];
            var extnDevice = (AudioDeviceTarget)values[0];

            // With no match, mute true shows the matched device and mute false shows the extension
            // device.
            if (match == null)
            {
                // If no match is found for the CDT extension just display it.
                return matchMute ? matchDevice.ToShortString() : extnDevice.ToShortString();
            }
            else if (values[4] is AudioDeviceTarget zerothValue1)
            {
                // When there is a zeroth value available pass it if there is no other state info
                return zerothValue1.ToShortString();
            }
            return ((IDialPadItem)match).AudioDeviceType.ToShortString();
        }

        /// <summary>
        /// The conversion works in one direction only.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
