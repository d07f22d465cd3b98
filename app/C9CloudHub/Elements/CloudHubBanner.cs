/*
 * Builds the USB packet for a banner notification from its Info text and NotificationLevel. Empty
 * text gives a bare packet that carries only the banner component header and an empty Info.
 * Otherwise the packet gets fixed blink settings plus fill and text colors from
 * CloudHubSettings.Colors, and the level then picks the icon, blink background color and border
 * color.
 */
using C9CloudHub.Contracts;
using C9CloudHub.Contracts.Elements;
using C9CloudHub.Contracts.Packets;
using DrameNix.Common.Components.Notifications;

namespace C9CloudHub.Elements
{
    /// <summary>
    /// Represents a banner notification in the CloudHub interface.
    /// Implements <see cref="ICloudHubBanner"/>.
    /// </summary>
    public class CloudHubBanner : ICloudHubBanner
    {
        /// <inheritdoc />
        public string Info { get; set; }

         /// <inheritdoc />
        public NotificationLevel Level { get; set; }

        /// <inheritdoc />
        public BannerUsbPacket ToCloudHubPacket()
        { 
            // Null and empty Info take the same path, so the returned packet keeps Icon, colors
            // and blink fields at their defaults and gets none of the level styling below.
            if(string.IsNullOrEmpty(Info))
            {
                return new BannerUsbPacket
                {
                    Header = (byte)CloudHubSettings.DeviceComponent.COMPONENT_BANNER,
                    Info = string.Empty,
                };
            } 

			// Blink rate and duty cycle are the same for every level, so only the icon and the two
			// level colors vary.
			var bannerPacket = new BannerUsbPacket
			{
				Header = (byte)CloudHubSettings.DeviceComponent.COMPONENT_BANNER,
				BlinkIconRateHz = 2,
				BlinkIconDutyCycle = 75,
				Info = Info,
                BackgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.BannerFill],
				TextColor = CloudHubSettings.Colors[CloudHubSettings.Color.BannerText]
			};

            // A Level other than Info, Warning or Error matches no case, so the packet has text
            // and fill colors but a default icon, blink background and border.
            switch (Level)
            {
                case NotificationLevel.Info:
                    bannerPacket.Icon = (byte)CloudHubSettings.Icon.BannerSuccess_SMALL;
                    bannerPacket.BlinkIconBackgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.InfoBlink];
                    bannerPacket.BorderColor = CloudHubSettings.Colors[CloudHubSettings.Color.InfoBorder];
                    break;
                case NotificationLevel.Warning:
                    bannerPacket.Icon = (byte)CloudHubSettings.Icon.BannerWarning_SMALL;
                    bannerPacket.BlinkIconBackgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.WarningBlink];
                    bannerPacket.BorderColor = CloudHubSettings.Colors[CloudHubSettings.Color.WarningBorder];
                    break;
                case NotificationLevel.Error:
                    bannerPacket.Icon = (byte)CloudHubSettings.Icon.BannerError_SMALL;
                    bannerPacket.BlinkIconBackgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.ErrorBlink];
                    bannerPacket.BorderColor = CloudHubSettings.Colors[CloudHubSettings.Color.ErrorBorder];
                    break;
            }

            return bannerPacket;
        }
    }
}
