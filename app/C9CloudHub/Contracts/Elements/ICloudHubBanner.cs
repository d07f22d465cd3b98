/*
 * Declares a banner with info text and a notification level that converts to a banner packet.
 */
using C9CloudHub.Contracts.Packets;
using DrameNix.Common.Components.Notifications;

namespace C9CloudHub.Contracts.Elements
{
    public interface ICloudHubBanner
    {
        string Info { get; set; }
        NotificationLevel Level { get; set; }
        BannerUsbPacket ToCloudHubPacket();
    }
}
