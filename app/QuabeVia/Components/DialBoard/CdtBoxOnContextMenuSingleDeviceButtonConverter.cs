/*
 * Tells a context menu item, identified by its AudioDeviceTarget parameter, whether it is the
 * chosen device for a Cdt box. A null array or any unset binding yields false.
 */
using System;
using System.Globalization;
using System.Linq;
using MineTra.Contracts;
using DrameNix.Common.Converters;
using C9StateMachine;

namespace QuabeVia.Components.DialBoard
{
    public class CdtBoxOnContextMenuSingleDeviceButtonConverter : CachedMarkupExtension, System.Windows.Data.IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null)
                return false;
            
            if (values.Any(v => v == System.Windows.DependencyProperty.UnsetValue))
            {
                return false;
            }
            
            var buttonEffect = (AudioDeviceTarget) (parameter);
            var currentCdt = (CdtState)values[0];
            var enabledTargetDevice = (AudioDeviceTarget) values[1];
            var connectedTargetDevice = (AudioDeviceTarget) values[2];

            // While the Cdt state is active or U-busy, the connected device in values[2] decides.
            // Otherwise the enabled device in values[1] does; for example, Headset there checks
            // only the Headset item.
            if (currentCdt.IsActive || currentCdt.IsUBusy)
            {
                return connectedTargetDevice == buttonEffect;
                
            }

            return enabledTargetDevice == buttonEffect;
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
