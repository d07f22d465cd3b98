/*
 * Shared base for dial pad pages whose content is split into rows. Subclasses fill Rows, Items and
 * PageCache and supply the page-specific behaviour. The packet helpers collect USB packets row by
 * row, so each row builds the packets for its own buttons. ToCloudHubPacket builds the page header
 * packet. It holds the title, the three navigator labels and the optional badges, all read from
 * service storage for the screen the page targets.
 */
namespace QuabeVia.Components.ButtonBoard.CloudHub
{
    using System.Collections.Generic;
    using System.Linq;
    using MineTra.Contracts;
    using DrameNix.Common.DialPadState;
    using DrameNix.Common.DialPadState.CloudHub;
    using DrameNix.Common.DialPadState.CloudHub.Packet;

    public abstract class CloudHubPageBase : ICloudHubPage
    {
        public IPageCloudHubCache PageCache { get; protected set; }

        public IEnumerable<IDialPadItem> Items { get; protected set; }

        public IEnumerable<ICloudHubPageRow> Rows { get; protected set; }

        public string Title { get; set; }

        public abstract PageMode PageMode { get; }

        public abstract VirtualDevice TargetScreen { get; }

        public abstract int MaxItemsToDisplay { get; }

        public abstract IDialPadItem GetItemAtIndex(int index);

        public abstract bool Sync(ICloudHubService cloudHubService);

        public abstract void ButtonPressed(ICloudHubService cloudHubService, int index, bool pressed);

        public abstract bool IsValidForActivity(ICloudHubService cloudHubService, IDialPadItem item);

        /// <summary>
        /// Deferred LINQ: the rows are queried only when the result is enumerated. Each row filters
        /// by the given call types and the results are joined in row order.
        /// </summary>
        public IEnumerable<object> GetAllUsbPackets(ICloudHubService cloudHubService, params CallType[] targetCallTypes)
        {
            return Rows.SelectMany(r => r.GenerateUsbPackets(cloudHubService, targetCallTypes));
        }

        /// <summary>
        /// First throws when no row has this RowIndex, so callers must pass an index that exists
        /// among the subclass's rows.
        /// </summary>
        public IEnumerable<object> GetRowUsbPackets(ICloudHubService cloudHubService, int rowIndex)
        {
            return Rows.First(r => r.RowIndex == rowIndex).GenerateUsbPackets(cloudHubService);
        }

        public IEnumerable<RemoveButtonPacket> GetClearPagePackets(int pageNumber) => Rows.SelectMany(r => r.GenerateClearPackets(pageNumber));

        /// <summary>
        /// The packet comes from the first row that claims the item, and First throws if no row
        /// does.
        /// </summary>
        public object GetButtonUsbPacket(ICloudHubService cloudHubService, IDialPadItem item) => Rows.First(r => r.IsItemInRow(cloudHubService, item)).GenerateButtonUsbPacket(cloudHubService, item);

        public object GetButtonUsbPacket(ICloudHubService cloudHubService, int buttonIndex) => Rows.First(r => r.IsIndexInRow(cloudHubService, buttonIndex)).GenerateUsbPacketAtIndex(cloudHubService, buttonIndex);

        /// <summary>
        /// PageNumber is always 1 here. The colours come from the CloudHubSettings table, not from
        /// the page.
        /// </summary>
        public PageUsbPacket ToCloudHubPacket(ICloudHubService cloudHubService)
        {
            var packet = new PageUsbPacket
            {
                Header = 0,
                PageNumber = 1,
                InfoIcon = 0,
                InfoText = new byte[4],
                TextColor = CloudHubSettings.Colors[CloudHubSettings.Color.WHITE],
                BackgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.DarkBlue],
                ContextTextColor = CloudHubSettings.Colors[CloudHubSettings.Color.WHITE]
            };

            // Sets the top bit of Header on top of the zero set above.
            packet.Header |= 0b10000000;
            // Title is written into a fixed 20-byte field. Labels use 12 bytes and badges use 4.
            packet.Title = CloudHubByteCopyExtension.GetBytes(Title, 20);
            // Any screen other than User2 reads the page-one navigators, and only User2 reads the
            // page-two set. When storage, the navigator set or the slot is null, the field falls
            // back to the 12-byte encoding of an empty string.
            packet.Left = (TargetScreen != VirtualDevice.User2
                ? cloudHubService.Storage?.PageOneNavigators?.Left?.Label.GetBytes(12)
                : cloudHubService.Storage?.PageTwoNavigators?.Left?.Label.GetBytes(12))
            ?? CloudHubByteCopyExtension.GetBytes(string.Empty, 12);
            packet.Middle = (TargetScreen != VirtualDevice.User2
                ? cloudHubService.Storage?.PageOneNavigators?.Middle?.Label.GetBytes(12)
                : cloudHubService.Storage?.PageTwoNavigators?.Middle?.Label.GetBytes(12))
            ?? CloudHubByteCopyExtension.GetBytes(string.Empty, 12);
            packet.Right = (TargetScreen != VirtualDevice.User2
                ? cloudHubService.Storage?.PageOneNavigators?.Right?.Label.GetBytes(12)
                : cloudHubService.Storage?.PageTwoNavigators?.Right?.Label.GetBytes(12))
            ?? CloudHubByteCopyExtension.GetBytes(string.Empty, 12);

            // Same screen choice as the label lookups above, kept in a variable for the badge
            // checks.
            var storage = TargetScreen != VirtualDevice.User2
                ? cloudHubService.Storage?.PageOneNavigators
                : cloudHubService.Storage?.PageTwoNavigators;

            // A badge is shown only when the navigator slot also implements the badge interface.
            // Otherwise the badge text is blank and both badge colours keep their defaults.
            if (storage?.Left is ICloudHubPageNavigatorBadge leftBadge)
            {
                packet.LeftBadgeText = leftBadge.Badge.GetBytes(4);
                packet.LeftBadgeBackgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.Red];
                packet.LeftBadgeTextColor = CloudHubSettings.Colors[CloudHubSettings.Color.WHITE];
            }
            else
            {
                packet.LeftBadgeText = CloudHubByteCopyExtension.GetBytes(string.Empty, 4);
            }

            if (storage?.Middle is ICloudHubPageNavigatorBadge middleBadge)
            {
                packet.MiddleBadgeText = middleBadge.Badge.GetBytes(4);
                packet.MiddleBadgeBackgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.Red];
                packet.MiddleBadgeTextColor = CloudHubSettings.Colors[CloudHubSettings.Color.WHITE];
            }
            else
            {
                packet.MiddleBadgeText = CloudHubByteCopyExtension.GetBytes(string.Empty, 4);
            }

            if (storage?.Right is ICloudHubPageNavigatorBadge rightBadge)
            {
                packet.RightBadgeText = rightBadge.Badge.GetBytes(4);
                packet.RightBadgeBackgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.Red];
                packet.RightBadgeTextColor = CloudHubSettings.Colors[CloudHubSettings.Color.WHITE];
            }
            else
            {
                packet.RightBadgeText = CloudHubByteCopyExtension.GetBytes(string.Empty, 4);
            }

            return packet;
        }
    }
}
