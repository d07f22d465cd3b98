/*
 * Picks the icon resource for a call's audio device: Microphone3 for the microphone and Handset
 * for either handset. ChevronRight is used for any other target and while a binding is unset.
 */
using System;
using System.Linq;
using System.Windows;
using System.Globalization;
using System.Windows.Data;
using MineTra.Contracts;
using DalbeDex.Common.Components.CallManager;
using DrameNix.Common.Converters;
using DrameNix.Common.Pbx.Models;

namespace DalbeDex.Common.Converters.Converters
{
    internal class PathIconMultiConverter : CachedMarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Any(v => v == DependencyProperty.UnsetValue))
            {
                // FindResource throws if the key is not found in the application resources.
                return Application.Current.FindResource("ChevronRight");
            }

            // Inputs in order are the overall device target, the view-only flag, the call state
            // and the hold-selected device target. GetUIAudioDeviceTarget decides which target
            // applies.
            var overallDeviceTarget = (AudioDeviceTarget)values[0];
            var isViewOnly = (bool)values[1];
            var callState = (CallUiStates)values[2];
            var holdSelectedDeviceTarget = (AudioDeviceTarget)values[3];
            var deviceTarget = CallModelExtension.GetUIAudioDeviceTarget(isViewOnly, callState, overallDeviceTarget, holdSelectedDeviceTarget);

            if (deviceTarget == AudioDeviceTarget.Microphone)
            {
                return Application.Current.FindResource("Microphone3");
            }

            // Both handsets share one icon. PathIconRenderMultiConverter, given the same four
            // inputs, returns a horizontal flip for the right one.
            if (deviceTarget == AudioDeviceTarget.LeftHandset)
            {
                return Application.Current.FindResource("Handset");
            }

            return deviceTarget == AudioDeviceTarget.RightHandset 
                ? Application.Current.FindResource("Handset") 
                : Application.Current.FindResource("ChevronRight");
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
