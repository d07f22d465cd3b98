using System;
using System.Globalization;
using System.Linq;
using MineTra.Contracts;
using DalbeDex.Common.Components.CallManager;
using DrameNix.Common.Components.Pbx;
using DrameNix.Common.Converters;
using DrameNix.Common.Pbx.Models;

namespace QuabeVia.Components.DialBoard
{
     /// <summary>
     /// Used in the subitem of the context menu.
     /// </summary>
    public class ContextMenuDeviceButtonConverterPbx : CachedMarkupExtension, System.Windows.Data.IMultiValueConverter
    {
        /// <summary>
        /// values: [0] button effect, [1] call UI state, [2] current call's device type, [3] active
        /// call, [4] its state, [5] released call, [6] twistie call.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if(values == null || !values.Any() || values[0] == System.Windows.DependencyProperty.UnsetValue
                || values[3] == System.Windows.DependencyProperty.UnsetValue
                || values[5] == System.Windows.DependencyProperty.UnsetValue
                || values[6] == System.Windows.DependencyProperty.UnsetValue)
                return System.Windows.Data.Binding.DoNothing;
            
            var buttonEffect = (AudioDeviceTarget)values[0];
            var device = (AudioDeviceTarget)(parameter);
            var activeCall = ((CallModel)values[3]);
            // A non-CallUiStates value gives null, which is treated the same as Connected.
            var callState = values[4] as CallUiStates?;
            var releaseCall = (CallModel)values[5];
            var twistie = (CallModel)values[6];

            // The active connected call's device has priority over every other input.
            if (activeCall != null)
            {
                if (!callState.HasValue || callState.Value == CallUiStates.Connected)
                {
                    //when device target changes back to CdtExtension, we should still be able to click context menu and see checked menu item
                    //regardless it is CdtExtension or BB's dialTone cell
                    return activeCall.DeviceTarget == device;
                }    
            }
          
            //when there is still one call left and we hang up the fav call, switch the UI back
            if (releaseCall != null && twistie == null)
            {
                return releaseCall.DeviceTarget == device;
            }

            //if there's no associated "device state", then we need to save the button effect specified by the context menu
            if (values[1] == System.Windows.DependencyProperty.UnsetValue || values[2] == System.Windows.DependencyProperty.UnsetValue)
            {
                return (device == buttonEffect);
            }

            var currentCallType = (AudioDeviceTarget) values[2];

            if (values[1] is CallUiStates deviceState)
            {
                // Ringing, in-call, hold, barge and join states keep the device of the call in
                // progress so the checked item does not move mid-call.
                switch (deviceState)
                {
                    //don't change the device state
                    case CallUiStates.IsSimpleRinging:
                    case CallUiStates.Telco:
                    case CallUiStates.IncomingExt:
                    case CallUiStates.IsPbxRinging:
                    case CallUiStates.IsPbxCalling:
                    case CallUiStates.OnlyOnHold:
                    case CallUiStates.IsPbxInCall:
                    case CallUiStates.IsBarging:
                    case CallUiStates.IsJoining:
                    {
                        return device == currentCallType;
                    }
                    default:
                    {
                        //act like nothing happened
                        return (device == buttonEffect);
                    }
                }
            }

            // Reached when values[1] is set but is not a CallUiStates.
            return false;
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
