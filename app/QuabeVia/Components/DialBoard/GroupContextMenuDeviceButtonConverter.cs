/*
 * Decides whether a group context menu item's audio device is the active one. It returns true when
 * the item's target (the converter parameter) matches the mixer device while the mixer is active
 * as a device, and otherwise when it matches the handset group.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using MineTra.Contracts;
using DrameNix.Common.Converters;

namespace QuabeVia.Components.DialBoard
{
    public class GroupContextMenuDeviceButtonConverter : CachedMarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Any missing or unset binding value returns Binding.DoNothing, so the target keeps
            // its current value.
            if (values == null || !values.Any() || values.Any(v => v == DependencyProperty.UnsetValue))
            {
                return Binding.DoNothing;
            }

            var menuTarget = (AudioDeviceTarget)parameter;
            var handsetGroup = (AudioDeviceTarget)values[0];
            var isMixerActiveAsDevice = (bool)values[1];
            var mixerDevice = (AudioDeviceTarget)values[2];

            return isMixerActiveAsDevice ? menuTarget == mixerDevice : menuTarget == handsetGroup;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
