/*
 * Button rendered directly as a raw byte-array packet.
 */
namespace DrameNix.Common.DialPadState.CloudHub
{
    public interface ICloudHubButton
    {
        byte[] ToCloudHubPacket();
    }
}
