/*
 * Decides whether a device menu item is checked for a Cdt box. It combines the Cdt state with
 * semicolon-separated address lists for the I, U and G targets. A null array or any unset input
 * gives false.
 */
using System;
using System.Globalization;
using System.Linq;
using MineTra.Contracts;
using DrameNix.Common.Converters;
using C9StateMachine;

namespace QuabeVia.Components.DialBoard
{
    public class CdtBoxOnContextMenuDeviceButtonConverter : CachedMarkupExtension, System.Windows.Data.IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null)
                return false;
            
            if (values.Any(v => v == System.Windows.DependencyProperty.UnsetValue))
            {
                return false;
            }
            
            var currentCdt = (CdtState)values[0];
            var buttonEffect = (AudioDeviceTarget)(values[1]);
            var currentDeviceAddress = (string) values[2];

            // Non-string entries are treated as empty text, so Split below always has a string to
            // work on.
            var iTargetAddressesValue = values[3] as string ?? string.Empty;
            var uTargetAddressesValue = values[4] as string ?? string.Empty;
            var gTargetAddressesValue = values[5] as string ?? string.Empty;

            var iTargetAddresses = iTargetAddressesValue.Split(';');
            var uTargetAddresses = uTargetAddressesValue.Split(';');
            var gTargetAddresses = gTargetAddressesValue.Split(';');

            // Active or U-busy states mark every item checked, whatever its device or address.
            if (currentCdt.IsActive || currentCdt.IsUBusy)
            {
                return true;
            }

            // By this point IsActive and IsUBusy are already false, so only an all-busy or I-busy
            // state goes on to the address checks.
            if (!currentCdt.IsAllBusy && !currentCdt.IsIBusy && !currentCdt.IsActive && !currentCdt.IsUBusy)
            {
                return false;
            }
            
            if (iTargetAddresses.Contains(currentDeviceAddress) && buttonEffect == AudioDeviceTarget.Headset) return true;
            if (uTargetAddresses.Contains(currentDeviceAddress) && buttonEffect == AudioDeviceTarget.Mic) return true;
            if (gTargetAddresses.Contains(currentDeviceAddress) && buttonEffect == AudioDeviceTarget.Handset) return true;
            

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
