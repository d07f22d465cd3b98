/*
 * A one-way WPF converter that turns a CdtState into whether a dial-pad button is enabled: true
 * for all-busy, either ringing state, or transfer/conference hold, and false for null or any
 * non-CdtState value.
 */
using C9StateMachine;
using QuabeVia.Components.DialBoard.Button;
using System;
using System.Globalization;
using System.Windows.Data;
using DrameNix.Common.Converters;

namespace QuabeVia.Components.Cdt
{
    [ValueConversion(typeof(CdtState), typeof(bool))]
    public class CdtStateDialPadButtonEnableConverter : CachedMarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var state = value as CdtState;
            return state != null && (
                state.IsAllBusy ||
                state.IsIRing ||
                state.IsGRing ||
                state.IsTransferConferenceHold());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Binding.DoNothing leaves the source unchanged.
            return Binding.DoNothing;
        }
    }
}
