/*
 * Decides whether a context menu item, whose device is passed as the parameter, shows as selected.
 * values[0] gives the default device, and values[2] gives the button effect that applies while the
 * state object in values[1] reports certain busy, ringing or hold conditions. In every other case
 * the default device decides. A null or empty array, or an unset values[0], returns
 * Binding.DoNothing.
 */
using System;
using System.Globalization;
using System.Linq;
using MineTra.Contracts;
using DrameNix.Common.Converters;
using DrameNix.Common.DialPadState;
using DrameNix.Common.Pbx.Models;
using C9StateMachine;

namespace QuabeVia.Components.DialBoard
{
     /// <summary>
     /// Used in the subitem of the context menu.
     /// </summary>
    public class ContextMenuDeviceButtonConverter : CachedMarkupExtension, System.Windows.Data.IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if(values == null || !values.Any() || values[0] == System.Windows.DependencyProperty.UnsetValue)
                return System.Windows.Data.Binding.DoNothing;
            
            var paramDest = (AudioDeviceTarget)parameter;
            var valueDest = (AudioDeviceTarget)(values[0]);
            
            //if there's no device state, just bind against the associated button effect
            if (values[2] == System.Windows.DependencyProperty.UnsetValue)
            {
                //as long as it fulfill the condition given, return true
                return (paramDest == valueDest);
            }

            //if there's an associated device state, then we need to save the button effect specified by the context menu
            var buttonEffect = (AudioDeviceTarget)values[2];

            // values[1] may be any object. Only the state types matched below change the outcome,
            // and null or an unmatched type falls to default.
            var deviceState = values[1];

            switch (deviceState)
            {
                // Each state case uses goto default when none of its listed flags are set, so an
                // idle state compares against values[0].
                case ShoutDownState shoutDownState:
                {
                    if (shoutDownState.IsIBusy || shoutDownState.IsAllBusy)
                    {
                        return paramDest == buttonEffect;
                    }

                    goto default;
                }
                case RingDownState ringDownState:
                {
                    //those states are: I ring, G ring, I Hold, ALL busy
                    if (ringDownState.IsAllBusy || ringDownState.IsIRing || ringDownState.IsGRing || ringDownState.IsIHold)
                    {
                        return paramDest == buttonEffect;
                    }

                    goto default;
                }
                case HootState hootState:
                {
                    if (hootState.IsIBusy || hootState.IsAllBusy)
                    {
                        return paramDest == buttonEffect;
                    }

                    goto default;
                }
                case IntercomState intercomState:
                {
                    if (intercomState.IsIBusy || intercomState.IsIRing || intercomState.IsUBusy || intercomState.IsAllBusy)
                    {
                        return paramDest == buttonEffect;
                    }

                    goto default;
                }
                // The Cdt case has the widest flag list, covering initiated and ringing phases as
                // well as busy and hold.
                case CdtState cdtState:
                {
                    if (cdtState.IsInitiated || cdtState.IsPreRing ||
                        cdtState.IsPeerRing || cdtState.IsIRing || cdtState.IsGRing ||
                        cdtState.IsUBusy || cdtState.IsAllBusy || cdtState.IsIHold)
                    {
                        return paramDest == buttonEffect;
                    }
                    goto default;
                }
                // A CallUiStates value of any kind always uses the button effect.
                case CallUiStates callUiStates:
                {
                    var uiState = (CallUiStates) deviceState;

                    return paramDest == buttonEffect;
                }
                // Example: paramDest Mic, values[0] Mic and values[2] Headset with an idle
                // HootState gives true here. The same inputs with IsIBusy set give false in the
                // hoot case.
                default:
                {
                    return (paramDest == valueDest);
                }
            }
        }

        public object[] ConvertBack(
            object value,
            Type[] targetTypes,
            object parameter,
            CultureInfo culture)
        {
            throw new NotSupportedException();
        }  
    }
}
