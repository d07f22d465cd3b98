using DrameNix.Common.Components.Notifications;
using DrameNix.Common.DialPadState.CloudHub.Packet;

namespace DrameNix.Common.DialPadState.CloudHub
{
    /// <summary>
    /// Banner text and level, turned into a banner USB packet.
    /// </summary>
    public interface ICloudHubBanner
    {
        string Info { get; set; }
        NotificationLevel Level { get; set; }
        BannerUsbPacket ToCloudHubPacket();
    }
}
