/*
 * Returns a text tag for the audio device shown on a call item: "MICROPHONE", "LEFT" or "RIGHT".
 * Any other target gives an empty string, and an unset binding gives null.
 */
using System;
using System.Linq;
using System.Windows;
using System.Globalization;
using System.Windows.Data;
using MineTra.Contracts;
using DrameNix.Common.Converters;
using DrameNix.Common.Pbx.Models;

namespace DalbeDex.Common.Converters.Converters
{
    internal class PathIconItemStatusMultiConverter : CachedMarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Any(v => v == DependencyProperty.UnsetValue))
            {
                return null;
            }

            var overallDeviceTarget = (AudioDeviceTarget)values[0];
            var isViewOnly = (bool)values[1];
            var callState = (CallUiStates)values[2];
            var holdSelectedDeviceTarget = (AudioDeviceTarget)values[3];
            // This start value is always overwritten by one of the two branches below.
            var target = (AudioDeviceTarget)(-1);

            // View-only items and online calls use the overall target; all other cases use the
            // hold-selected target. Example: not view-only, state Online, overall LeftHandset and
            // hold-selected Microphone gives "LEFT".
            if (isViewOnly || callState == CallUiStates.Online)
            {
                target = overallDeviceTarget;
            }
            else
            {
                target = holdSelectedDeviceTarget;
            }

            if (target == AudioDeviceTarget.Microphone)
            {
                return "MICROPHONE";
            }

            if (target == AudioDeviceTarget.LeftHandset)
            {
                return "LEFT";
            }

            return target == AudioDeviceTarget.RightHandset 
                ? "RIGHT" 
                : string.Empty;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
