/*
 * Reports whether the menu item whose device is passed as the parameter matches the device used
 * for a Cdt speed dial. An existing dial item's AudioDeviceType takes priority. With no dial item,
 * the speed dial mode flag chooses between the current Cdt device and the speed dial device.
 */
using System;
using System.Globalization;
using MineTra.Contracts;
using DrameNix.Common.Converters;
using QuabeVia.Components.Cdt;
using C9CallTypes.CloudDialTone.Contracts;

namespace QuabeVia.Components.DialBoard
{
    public class CdtSpeedDialContextMenuDeviceButtonConverter : CachedMarkupExtension, System.Windows.Data.IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if(values == null || values.Length == 0)
                return System.Windows.Data.Binding.DoNothing;

            var unset = System.Windows.DependencyProperty.UnsetValue;
            // Unset inputs return Binding.DoNothing, so the target keeps its previous value
            // instead of being cleared.
            if (values[0] == unset || values[1] == unset || values[2] == unset || values[4] == unset)
                return System.Windows.Data.Binding.DoNothing;

            var paramDest = (AudioDeviceTarget)parameter;
            var cdtSpeedDialDest = (AudioDeviceTarget)(values[0]);
            var currentCdtDest = (AudioDeviceTarget)(values[1]);
            var currentDialItem = (ICdtExtensionAppearanceModel)values[2];
            var isCdtSpeedDialMode = (bool)values[4];

            // Example: with no dial item and mode true, a current Cdt device of Mic checks only
            // the Mic item.
            if (currentDialItem == null)
            {
                if (isCdtSpeedDialMode)
                {
                    return (paramDest == currentCdtDest);
                }

                return (paramDest == cdtSpeedDialDest);
            }

            return (paramDest == currentDialItem.AudioDeviceType);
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
