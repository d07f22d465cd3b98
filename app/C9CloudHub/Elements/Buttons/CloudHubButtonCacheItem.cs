/*
 * Base for dial-pad button caches. It holds the underlying item and the last synced display
 * values, which subclasses compare in Sync and render in ToCloudHubPacket.
 */
using C9CloudHub.Contracts;
using C9CloudHub.Contracts.Elements.Buttons;
using C9CloudHub.Contracts.Packets;
using C9CloudHub.Contracts.Services;
using MineTra.Contracts;
using DrameNix.Common.DialPadState;
using C9StateMachine;
using Color = C9CloudHub.Contracts.CloudHubSettings.Color;


namespace C9CloudHub.Elements.Buttons
{
    public abstract class CloudHubButtonCacheItem<T, S> : ICloudHubButtonCacheItem<T, S> where S : IDialPadItem
    {
        public abstract object ToCloudHubPacket(ICloudHubService cloudHubService, int buttonPageIndex);
        public abstract bool Sync(ICloudHubService cloudHubService);

        public abstract object ToSymButtonState(ICloudHubService cloudHubService);

        // The label and detail lengths of a button packet, as the intercom and TV-audio caches name them.
        protected const int ButtonLabelSize = CloudHubSettings.DoubleLiningLength;
        protected const int ButtonContentSize = CloudHubSettings.DetailLength;

        protected CloudHubButtonCacheItem(S underlying)
        {
            Underlying = underlying;
        }

        /// <summary>
        /// The default volume row is a blank row on page 1 at the given row index; a subclass with
        /// a real volume row overrides this.
        /// </summary>
        public virtual object ToVolumeCloudHubPacket(ICloudHubService cloudHubService, int rowIndex)
        {
            return new BlankRowPacket
            {
                PageNumber = 1,
                Row = (byte)rowIndex
            };
        }
        
        /// <summary>
        /// Reuses the normal packet and swaps only the border to white. Any packet that is not a
        /// ButtonUsbPacket is returned unchanged.
        /// </summary>
        public virtual object ToHighlightedPacket(ICloudHubService cloudHubService, int buttonPageIndex)
        {
            var obj = ToCloudHubPacket(cloudHubService, buttonPageIndex);

            if (obj is ButtonUsbPacket packet)
            {
                packet.BorderColor = CloudHubSettings.Colors[Color.WHITE];
                obj = packet;
            }
            
            return obj;
        }

        /// <summary>
        /// Set once by the constructor; the properties after it are the cached copies that each
        /// Sync updates.
        /// </summary>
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
    }
}
