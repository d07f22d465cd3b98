/*
 * Banner with settable info text and notification level, rendered as a BannerUsbPacket; Constants
 * sets BANNER_INFO_MAX_CHARS to 100.
 */
using DrameNix.Common.Components.Notifications;
using C9CloudHub.Contracts.Packets;

namespace DrameNix.Common.DialPadState.CloudHub
{
    public interface ICloudHubBanner
    {
        string Info { get; set; }
        NotificationLevel Level { get; set; }
        BannerUsbPacket ToCloudHubPacket();
    }
}
