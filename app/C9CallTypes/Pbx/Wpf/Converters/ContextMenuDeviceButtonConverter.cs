/*
 * Two multi-value converters that compare the audio device target passed as the converter
 * parameter with call and device bindings, returning one bool per device button.
 * ContextMenuDeviceButtonConverterPbx picks a single target from a lone call, a single slot-5 call
 * or the UI state, then reports whether the parameter equals it.
 * UsableInCallModelToBooleanConverter starts from the device's usable mode and overrides it when
 * calls are present. Both are one-way, and ConvertBack throws.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using C9CallTypes.Pbx.Contracts.Services.PbxServices.Models;
using C9CallTypes.Pbx.Services.CallManager;
using MineTra.Contracts;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Converters;

namespace C9CallTypes.Pbx.Wpf.Converters
{
    /// <summary>
    /// Parameter = enumeration (Primary, Usb1, Usb2)
    /// </summary>
    public class ContextMenuDeviceButtonConverterPbx : CachedMarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
          
            // Indices 0, 3, 5 and 6 are checked for unset; the CallModel casts need real values.
            if (values == null || !values.Any() || values[0] == DependencyProperty.UnsetValue
                || values[3] == DependencyProperty.UnsetValue
                || values[5] == DependencyProperty.UnsetValue
                || values[6] == DependencyProperty.UnsetValue)
                return Binding.DoNothing;
            var primary = (AudioDeviceTarget)values[0];
            // The parameter must be an AudioDeviceTarget, or this cast throws.
            var device = (AudioDeviceTarget)parameter;
            //not in call
            var pbxCallModel = (CallModel)values[3];
            // Slot 4 is not checked for unset; the as cast turns an unset or missing state into
            // null, which counts as no state.
            var callUiModel = values[4] as CallUiStates?;

            var pbx1 = (CallModel)values[5];
            var pbx2 = (CallModel)values[6];
            // First rule: a call with no UI state, or in OutsiderSpecialState, decides alone by
            // its own DeviceTarget.
            if (pbxCallModel != null
                && (!callUiModel.HasValue || callUiModel == CallUiStates.OutsiderSpecialState))
            
                return pbxCallModel.DeviceTarget == device;
            

            // Second rule: when only the slot-5 call is present, its DeviceTarget decides.
            if (pbx1 != null && pbx2 == null)
                return pbx1.DeviceTarget == device;
           

            // Without a UI state or device target binding, the button matches only the primary
            // device.
            if (values[1] == DependencyProperty.UnsetValue || values[2] == DependencyProperty.UnsetValue)
                return device == primary;

            var usableMode = (AudioDeviceTarget)values[2];

            // Example: with state Connected, slot 2 holding Usb1 and parameter Usb1, the result is
            // true; with state Dialing, the parameter is compared with the primary target from
            // slot 0 instead.
            if (values[1] is CallUiStates state)
            {
                switch (state)
                {
                    case CallUiStates.Default:
                    case CallUiStates.Unknown:
                    case CallUiStates.Ignored:
                    case CallUiStates.Conference:
                    case CallUiStates.Connected:
                    case CallUiStates.Held:
                    case CallUiStates.Forwarding:
                    case CallUiStates.Disconnected:
                        return device == usableMode;
                }

                return device == primary;
            }

            // A resolved slot-1 value that is not a CallUiStates gives false.
            return false;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class UsableInCallModelToBooleanConverter : CachedMarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Slots 2 and 4 may be unset; they only switch on the call-specific rules below.
            if (values[0] == DependencyProperty.UnsetValue
                || values[1] == DependencyProperty.UnsetValue
                || values[3] == DependencyProperty.UnsetValue
                || values[5] == DependencyProperty.UnsetValue)
            {
                return Binding.DoNothing;
            }

            // Fallback result: whether slot 0 is DeviceUsableMode.Usable.
            var usable = (DeviceUsableMode)values[0] == DeviceUsableMode.Usable;
            var pbxCallModel = (CallModel)values[1];
            var pbx0 = (CallModel)values[3];
            var pbx1 = (CallModel)values[5];

            var device = (AudioDeviceTarget)parameter;

            //not in call
            if (values[2] != DependencyProperty.UnsetValue)
            {
                var callUiModel = values[2] as CallUiStates?;

                // For a call with no UI state or in OutsiderSpecialState, the result is true when
                // it is the slot-5 call and the device is usable, else whether its DeviceTarget
                // matches the parameter.
                if (pbxCallModel != null
                    && (!callUiModel.HasValue || callUiModel == CallUiStates.OutsiderSpecialState))
                {
                    if (pbxCallModel == pbx1 && usable)
                        return true;
                    return pbxCallModel.DeviceTarget == device;
                }
            }

            //1 call
            if (values[4] != DependencyProperty.UnsetValue)
            {
                var pbxCallModel2 = (CallModel)values[4];
                // With calls in both slots 3 and 4, the result is false if either equals the
                // slot-5 call, else whether the slot-3 call's DeviceTarget matches.
                if (pbx0 != null && pbxCallModel2 != null)
                {
                    if (pbx0 == pbx1 || pbxCallModel2 == pbx1) return false;
                    return pbx0.DeviceTarget == device;
                }
                    
            }
            return usable;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
