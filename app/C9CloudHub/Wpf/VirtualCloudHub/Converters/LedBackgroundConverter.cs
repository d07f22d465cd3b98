/*
 * Chooses an LED brush from an LedDataUsbPacket in values[0] and a bool phase flag in values[1].
 * False selects the blink color and true the main color. Missing input, a null parameter or a
 * non-LED value gives the black brush.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using DrameNix.Common.Converters;
using static C9CloudHub.Contracts.CloudHubSettings;

namespace C9CloudHub.Wpf.VirtualCloudHub.Converters
{
    public class LedBackgroundConverter : CachedMarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Colors are masked with 0xFFFFFF so only the low 24 bits index the brush table. For
            // example, 0xFF112233 becomes 0x112233.
            if (values == null || values.Any(v => v == null || v == DependencyProperty.UnsetValue) || parameter == null)
                return CloudHubBrushes.Brushes[
                    0xFFFFFF & (int) Colors[Color.BLACK]];

            if (!(values[0] is Contracts.Packets.LedDataUsbPacket led))
                return CloudHubBrushes.Brushes[
                    0xFFFFFF & (int) Colors[Color.BLACK]];

            // values[1] is unboxed straight to bool, so it must be a boolean.
            if ((bool) values[1] == false)
                return CloudHubBrushes.Brushes[0xFFFFFF & (int) led.BlinkColor];

            return CloudHubBrushes.Brushes[0xFFFFFF & (int) led.Color];
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
