/*
 * Keeps the last known display and audio state of one dial pad item for a CloudHub button, while
 * subclasses build packets from it and sync it. Callers fill in the settable properties, and the
 * packet methods read them. Highlighting is built on the subclass's ToCloudHubPacket result.
 */
using MineTra.Contracts;
using DrameNix.Common.DialPadState.CloudHub.Packet;

namespace DrameNix.Common.DialPadState.CloudHub
{
    public abstract class CloudHubButtonCacheItem<T, S> : ICloudHubButtonCacheItem<T, S> where S : IDialPadItem
    {
        protected CloudHubButtonCacheItem(S underlying)
        {
            Underlying = underlying;
        }

        public S Underlying { get; }
        public T ConnectionState { get; set; }
        public string ButtonLabel { get; set; }
        public string ButtonContent { get; set; }
        public int Volume { get; set; }
        public AudioDeviceAvailable AudiodeviceSelected { get; set; }

        public bool DivertStatus { get; set; }

        public AudioDeviceTarget AudioDeviceTarget { get; set; }

        public bool IsPriority { get; set; }
        public bool IsTalker { get; set; }

        public bool IsPrivacy { get; set; }

        /// <summary>
        /// By default a volume row is sent as a blank row on page 1. The row index is cast to byte,
        /// so values above 255 wrap.
        /// </summary>
        public virtual object ToVolumeCloudHubPacket(ICloudHubService cloudHubService, int rowIndex) =>
            new BlankRowPacket {PageNumber = 1, Row = (byte) rowIndex};

        public abstract object ToCloudHubPacket(ICloudHubService cloudHubService, int buttonPageIndex);

        public virtual object ToHighlightedPacket(ICloudHubService cloudHubService, int buttonPageIndex)
        {
            var packet = ToCloudHubPacket(cloudHubService, buttonPageIndex);
            // Only USB button packets get a border colour; any other packet type is returned
            // unchanged.
            if (packet is ButtonUsbPacket usbPacket)
            {
                usbPacket.BorderColor = CloudHubSettings.Colors[CloudHubSettings.Color.WHITE];
                return usbPacket;
            }

            return packet;
        }

        public abstract bool Sync(ICloudHubService cloudHubService);

        public abstract object ToSymButtonState(ICloudHubService cloudHubService);
    }
}
