using System;
using System.Globalization;
using MineTra.Contracts;
using DalbeDex.Common.Components.CallManager;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Converters;
using DrameNix.Common.Pbx.Models;

namespace QuabeVia.Components.DialBoard
{
    /// <summary>
    /// Used in the dial pad view - checks if this model has a bound call model, and whether the call model is in the active position.
    /// </summary>
    public class UsableInCallModelToBooleanConverter : CachedMarkupExtension, System.Windows.Data.IMultiValueConverter
    {
        /// <summary>
        /// Needs six values; [2] and [4] are optional and may be unset, the others return DoNothing
        /// when unset.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values[0] == System.Windows.DependencyProperty.UnsetValue ||
                values[1] == System.Windows.DependencyProperty.UnsetValue ||
                values[3] == System.Windows.DependencyProperty.UnsetValue ||
                values[5] == System.Windows.DependencyProperty.UnsetValue)
            {
                return System.Windows.Data.Binding.DoNothing;
            }

            // values[0] must be a DeviceUsableMode; true when this cell works in twistie mode.
            var twistieMode = (DeviceUsableMode) values[0] == DeviceUsableMode.Twistie;

            var activeCall = ((CallModel) values[1]);
            var favCall = ((CallModel) values[3]);
            var twistie = ((CallModel) values[5]);

            var paramDest = (AudioDeviceTarget) parameter;
            
            //If the ValueConverter includes another property (CallManager.Instance.ChangeCallButtonEffect), we will change all the
            //buttonEffect (style) except for the selected call as well as outside call
            if (values[2] != System.Windows.DependencyProperty.UnsetValue)
            {
                var currentCallMode = values[2] as CallUiStates?;

                if (activeCall != null && (!currentCallMode.HasValue || currentCallMode.Value == CallUiStates.Connected))
                {
                    // The twistie call in twistie mode is always shown usable, whatever its device
                    // target.
                    if (activeCall == twistie && twistieMode)
                    {
                        return true;
                    }
                    return (activeCall.DeviceTarget == paramDest);
                }
            }

            //this case is to preserve the behavior of ChangeCallTarget, otherwise other calls will also change the target
            if (values[4] != System.Windows.DependencyProperty.UnsetValue)
            {
                var setCall = ((CallModel) values[4]);

                if (favCall != null && setCall != null)
                {
                    // When the fav or set call is the twistie, no device shows as selected.
                    if (favCall == twistie || setCall == twistie)
                    {
                        return false;
                    }
                    
                    return (favCall.DeviceTarget == paramDest);
                }
            }

            // Fallback: usable only in twistie mode.
            return twistieMode;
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
