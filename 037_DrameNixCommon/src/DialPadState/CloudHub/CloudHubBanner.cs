/*
 * Turns a notification's text and level into a banner packet for the CloudHub display. A null or
 * empty Info gives a bare packet. Otherwise the banner is white on black, its icon blinks at 2 Hz
 * with a 75% duty cycle, and Level picks the icon, the halo color and the border color.
 */
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.DialPadState.CloudHub.Packet;

namespace DrameNix.Common.DialPadState.CloudHub
{
    public class CloudHubBanner : ICloudHubBanner
    {
        public string Info { get; set; }
        public NotificationLevel Level { get; set; }

        public BannerUsbPacket ToCloudHubPacket()
        {
            // Null and empty Info both take this path. The packet carries only the header and
            // empty text, and its colors, icon and blink fields keep their defaults.
            if (string.IsNullOrEmpty(Info))
            {
                return new BannerUsbPacket
                {
                    Header = (byte) CloudHubHeader.Banner,
                    Info = string.Empty
                };
            }

            var packet = new BannerUsbPacket
            {
                Header = (byte) CloudHubHeader.Banner,
                BlinkIconRateHz = 2,
                BlinkIconDutyCycle = 75,
                Info = Info,
                BackgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.BLACK],
                TextColor = CloudHubSettings.Colors[CloudHubSettings.Color.WHITE]
            };

            // Only Success, Warning and Error set the icon, halo and border. Any other level
            // returns the packet without them.
            switch (Level)
            {
                case NotificationLevel.Success:
                    packet.Icon = 53;
                    packet.BlinkIconBackgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.BannerSuccessHalo];
                    packet.BorderColor = CloudHubSettings.Colors[CloudHubSettings.Color.BannerSuccess];
                    break;
                case NotificationLevel.Warning:
                    packet.Icon = 54;
                    packet.BlinkIconBackgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.BannerWarningHalo];
                    packet.BorderColor = CloudHubSettings.Colors[CloudHubSettings.Color.BannerWarning];
                    break;
                case NotificationLevel.Error:
                    packet.Icon = 55;
                    packet.BlinkIconBackgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.BannerErrorHalo];
                    packet.BorderColor = CloudHubSettings.Colors[CloudHubSettings.Color.BannerError];
                    break;
            }

            return packet;
        }
    }
}
