/*
 * Declares an element that serializes itself into a raw byte array for the hub.
 */
using C9CloudHub.Contracts.Elements.Pages;

namespace C9CloudHub.Contracts.Elements.Buttons
{
    public interface ICloudHubButton
    {
        byte[] ToCloudHubPacket();
    }
}
