/*
 * Turns a bound button packet into a JSON string that holds only the fields the virtual display
 * draws: label, colors and blink settings. Null or unset input leaves the target unchanged, and
 * converting back is not supported.
 */
using System;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Data;
using DrameNix.Common.Automation;
using DrameNix.Common.DialPadState.CloudHub.Packet;
using Newtonsoft.Json;

namespace QuabeVia.Components.ButtonBoard.CloudHub.VirtualCloubHubConverters
{
    public class CloudHubButtonInfoConverter : DrameNix.Common.Converters.CachedMarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || value == DependencyProperty.UnsetValue)
            {
                return Binding.DoNothing;
            }

            // The cast throws InvalidCastException for any value that is not a ButtonUsbPacket.
            var bPacket = (ButtonUsbPacket)value;

            var simplifiedPacket = new CloudHubSimplifiedUsbPacket();
            // The label arrives as a fixed-size byte buffer, so it is decoded with the system
            // default code page and the trailing NUL padding is trimmed.
            simplifiedPacket.Label = Encoding.Default.GetString(bPacket.Label).TrimEnd('\0');
            simplifiedPacket.BackgroundColor = bPacket.BackgroundColor;
            simplifiedPacket.TextColor = bPacket.TextColor;
            simplifiedPacket.BorderColor = bPacket.TextColor; //Circle around button is textcolor.
            simplifiedPacket.BlinkRateHz = bPacket.BlinkRateHz;
            simplifiedPacket.BlinkBackgroundColor = bPacket.BlinkBackgroundColor;

            return JsonConvert.SerializeObject(simplifiedPacket);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
