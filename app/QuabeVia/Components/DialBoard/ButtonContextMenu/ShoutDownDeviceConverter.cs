/*
 * Multi-value converter that returns a bool from a shout-down call state, a target audio device
 * and a source device name. For busy states it also reads three device names: left handset, mic
 * and right handset. Offline gives false and active or U-busy gives true. All-busy or I-busy asks
 * the state whether switching devices is possible, and any other state gives false.
 */
namespace QuabeVia.Components.DialBoard.ButtonContextMenu
{
    using MineTra.Contracts;
    using DrameNix.Common.Converters;
    using QuabeVia.Components.DialBoard.Button;
    using C9CallTypes.ShoutDown.Utility;
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    /// <summary>
    /// Class to switch between ShoutDown and Options Menu.
    /// </summary>
    public class ShoutDownDeviceConverter : CachedMarkupExtension, IMultiValueConverter
    {
        /// <inheritdoc />
        public object Convert(object[] values, Type targetType, object? parameter, CultureInfo culture)
        {
            // For Design time
            if(values == null || values[0] == DependencyProperty.UnsetValue || values[0] == null || values[1] == DependencyProperty.UnsetValue || values[1] == null || values[2] == DependencyProperty.UnsetValue || values[2] == null)
            {
                return false;
            }

            // These casts throw if a slot holds another type; the check above only rules out null
            // and unset values.
            var state = (C9StateMachine.ShoutDownState) values[0];
            var target = (AudioDeviceTarget) values[1];
            var source = (string) values[2];

            // if offline, don't show
            if(state.IsOffline)
            {
                return false;
            }

            if(state.IsActive || state.IsUBusy)
            {
                return true;
            }

            if(state.IsAllBusy || state.IsIBusy)
            {
                // Slots 3 to 5 are read only on this path, after the first three slots have been
                // checked.
                if(values[3] == DependencyProperty.UnsetValue || values[3] == null || values[4] == DependencyProperty.UnsetValue || values[4] == null || values[5] == DependencyProperty.UnsetValue || values[5] == null)
                {
                    return false;
                }

                var leftHandsetDevice = (string) values[3];
                var micDevice = (string) values[4];
                var rightHandsetDevice = (string) values[5];

                // The argument order passes the mic's slot before the left handset's, which is
                // the reverse of the slot order.
                return state.CanSwitchDevice(target, source, micDevice, leftHandsetDevice, rightHandsetDevice);
            }

            return false;
        }

        /// <inheritdoc />
        public object[] ConvertBack(object value, Type[] targetTypes, object? parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
