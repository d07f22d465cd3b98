/*
 * Shows the element during the Muting, Unmuting and PlusMutingToggled transition states whatever
 * the mute flag is; otherwise it shows only while not muted. An unset binding collapses it.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using DrameNix.Common.Converters;
using DrameNix.Common.Pbx.Models;

namespace DalbeDex.Common.Converters.Converters
{
    public class PbxMuteMultiConverter : CachedMarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Any(v => v == DependencyProperty.UnsetValue))
            {
                return Visibility.Collapsed;
            }

            // Inputs in order are the mute flag, then the call state. Example: state Online with
            // muted true gives Collapsed, while state Muting with muted true gives Visible.
            var isMuted = (bool)values[0];
            var callState = (CallUiStates)values[1];

            if (callState == CallUiStates.Muting || callState == CallUiStates.Unmuting || callState == CallUiStates.PlusMutingToggled)
            {
                return Visibility.Visible;
            }

            return isMuted ? Visibility.Collapsed : Visibility.Visible;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
