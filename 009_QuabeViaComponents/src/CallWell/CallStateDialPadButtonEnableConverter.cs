/*
 * Converts a call UI state into whether the dial pad button is enabled. It returns true only for
 * CONFERENCING, PARK_ALERTING and LIVE_CONFERENCE, and false for every other state.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using DrameNix.Common.Converters;
using DrameNix.Common.Pbx.Models;

namespace QuabeVia.Components.CallWell
{
    public class CallStateDialPadButtonEnableConverter : CachedMarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null or unset input yields Binding.DoNothing, so the binding keeps the target's
            // current value instead of attempting the cast.
            if (value == null || value == System.Windows.DependencyProperty.UnsetValue)
            {
                return Binding.DoNothing;
            }
            var uiState = (CallUiStates)value;
            return uiState == CallUiStates.CONFERENCING || uiState == CallUiStates.PARK_ALERTING || uiState == CallUiStates.LIVE_CONFERENCE;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
