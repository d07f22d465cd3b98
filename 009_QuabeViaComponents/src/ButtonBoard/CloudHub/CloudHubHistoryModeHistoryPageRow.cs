/*
 * Maps one row of a paged call-history button grid to CloudHub button packets. Each row owns a
 * left and a right button, and the entries for both are looked up in the shared call-history cache
 * by arithmetic on the row and page numbers. The public generators pick the left or right slot,
 * and every one of them ends in GetPacket. GetPacket turns a call-history entry into a
 * HistoryButtonUsbPacket, and turns an empty or unrecognised slot into the blank button packet.
 * The page index is fixed at construction, so one row object serves one page.
 */
using System.Collections.Generic;
using System.Linq;
using MineTra.Contracts;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.DialPadState.CloudHub.Packet;

namespace QuabeVia.Components.ButtonBoard.CloudHub
{
    public class CloudHubHistoryModeHistoryPageRow : CloudHubPageRowBase
    {
        /// <summary>
        /// Supplies the CallHistoryEntries list that GetLeft and GetRight index into. The list can
        /// be shorter than the page, which leaves empty slots.
        /// </summary>
        private readonly IHistoryPageCloudHubCache _historyPageCloudHubCache;
        private int _pageIndex;

        public CloudHubHistoryModeHistoryPageRow(IHistoryPageCloudHubCache historyPageCloudHubCache, int rowIndex, int pageIndex) : base(rowIndex)
        {
            this._historyPageCloudHubCache = historyPageCloudHubCache;
            _pageIndex = pageIndex;
        }

        /// <summary>
        /// Both slots are read once, and because this is an iterator that happens on first
        /// enumeration. A slot is emitted when no filter is given, when it is empty (so blank
        /// buttons still get cleared), or when its call type is in the filter. For example, with a
        /// filter of {Incoming} and an outgoing left entry, only the right packet is emitted.
        /// </summary>
        public override IEnumerable<object> GenerateUsbPackets(ICloudHubService cloudHubService,
            CallType[] targetCallTypes)
        {
            IDialPadItem left = GetLeft(cloudHubService);
            IDialPadItem rightItem = GetRight(cloudHubService);
            if (!targetCallTypes.Any() || left == null || targetCallTypes.Contains(left.CallType))
            {
                yield return GetPacket(cloudHubService, left, LeftItemDeviceIndex);
            }

            if (!targetCallTypes.Any() || rightItem == null || targetCallTypes.Contains(rightItem.CallType))
            {
                yield return GetPacket(cloudHubService, rightItem, RightItemDeviceIndex);
            }
        }

        /// <summary>
        /// The side is found by reference comparison with the current slot contents, checking left
        /// first. A null item therefore counts as left when the left slot is empty, and any other
        /// item throws.
        /// </summary>
        public override object GenerateButtonUsbPacket(ICloudHubService cloudHubService, IDialPadItem item)
        {
            bool isLeft = false;
            if (item == GetLeft(cloudHubService))
            {
                isLeft = true;
            }
            else if (item != GetRight(cloudHubService))
            {
                throw new System.Exception("Item not in row");
            }

            return GetPacket(cloudHubService, item, isLeft ? LeftItemDeviceIndex : RightItemDeviceIndex);
        }

        /// <summary>
        /// Trusts the caller's side flag without looking up the slot. GenerateUsbPacketAtIndex
        /// calls it after resolving the side by index.
        /// </summary>
        public object GenerateButtonUsbPacket(ICloudHubService cloudHubService, IDialPadItem item, bool isLeft)
        {
            return GetPacket(cloudHubService, item, isLeft ? LeftItemDeviceIndex : RightItemDeviceIndex);
        }

        public override RowUsbPacket GenerateRowUsbPacket(ICloudHubService cloudHubService, IDialPadItem item)
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// itemIndex is a position in the whole history list, not within the row. Only this row's
        /// two positions are accepted, and anything else throws.
        /// </summary>
        public override object GenerateUsbPacketAtIndex(ICloudHubService cloudHubService, int itemIndex)
        {
            if (itemIndex == GetLeftItemListIndex(cloudHubService))
            {
                return GenerateButtonUsbPacket(cloudHubService, GetLeft(cloudHubService), true);
            }
            else if (itemIndex == GetRightItemListIndex(cloudHubService))
            {
                return GenerateButtonUsbPacket(cloudHubService, GetRight(cloudHubService), false);
            }

            throw new System.IO.InvalidDataException("Item mismatch");
        }

        /// <summary>
        /// Returns null rather than throwing when the index is past the end of the list. GetPacket
        /// then draws a blank button.
        /// </summary>
        protected override IDialPadItem GetLeft(ICloudHubService cloudHubService)
        {
            int left = GetLeftItemListIndex(cloudHubService);
            IDialPadItem item = null;
            if (left < _historyPageCloudHubCache.CallHistoryEntries.Count)
            {
                item = _historyPageCloudHubCache.CallHistoryEntries[left];
            }

            return item;
        }

        protected override IDialPadItem GetRight(ICloudHubService cloudHubService)
        {
            int right = GetRightItemListIndex(cloudHubService);
            IDialPadItem item = null;
            if (right < _historyPageCloudHubCache.CallHistoryEntries.Count)
            {
                item = _historyPageCloudHubCache.CallHistoryEntries[right];
            }

            return item;
        }

        /// <summary>
        /// Each page advances the list position by 16, and page 0 gives the row index unchanged.
        /// Example: row 3 on page 2 gives 3 + 32 = 35.
        /// </summary>
        protected override int GetLeftItemListIndex(ICloudHubService cloudHubService)
        {
            return _pageIndex != 0 ? RowIndex + (_pageIndex * 16) : RowIndex;
        }

        /// <summary>
        /// The right button sits eight entries after the left one, so row 3 on page 2 shows entries
        /// 35 and 43.
        /// </summary>
        protected override int GetRightItemListIndex(ICloudHubService cloudHubService)
        {
            return GetLeftItemListIndex(cloudHubService) + 8;
        }

        /// <summary>
        /// Unknown and any call type without a case get no icon. Group shares the icon used for
        /// OutgoingBlind.
        /// </summary>
        private static CloudHubSettings.Icon GetIconByCallType(CallType callType)
        {
            switch (callType)
            {
                case CallType.Unknown:
                    return CloudHubSettings.Icon.None;
                case CallType.Incoming:
                    return CloudHubSettings.Icon.Call;
                case CallType.Outgoing:
                    return CloudHubSettings.Icon.Outgoing;
                case CallType.OutgoingBlind:
                    return CloudHubSettings.Icon.Outbound;
                case CallType.IncomingForwarded:
                    return CloudHubSettings.Icon.Forward;
                case CallType.CallDelivered:
                    return CloudHubSettings.Icon.Callback;
                case CallType.Group:
                    return CloudHubSettings.Icon.Outbound;
                case CallType.Conference:
                    return CloudHubSettings.Icon.Inbound;
                default:
                    return CloudHubSettings.Icon.None;
            }
        }

        /// <summary>
        /// Missed or failed calls, matched case-insensitively, get an empty duration. Any other
        /// text needs at least three space-separated parts with h, m and s suffixes, so "1h 05m
        /// 30s" becomes "1:05:30". Fewer parts make the indexing throw.
        /// </summary>
        private static string FormatDuration(string duration)
        {
            if (duration.ToLower().Contains("missed") || duration.ToLower().Contains("failed"))
            {
                return string.Empty;
            }

            string[] split = duration.Split(' ');
            string hours = split[0].Replace("h", "");
            string minutes = split[1].Replace("m", "");
            string seconds = split[2].Replace("s", "");
            return $"{hours}:{minutes}:{seconds}";
        }

        protected override object GetPacket(ICloudHubService cloudHubService, IDialPadItem item, int index)
        {
            // Null, the shared blank item, and items that are not call-history entries all render
            // as the blank button at this device index.
            if (item == null || item == BlankDialPadItem.Instance ||
                !(item is ICloudHubCallHistoryEntry cloudHubCallHistoryEntry))
            {
                return BlankCloudHubButtonCache.Instance.ToCloudHubPacket(cloudHubService, index);
            }

            // The entry must also be in the history cache of the service storage. An entry that is
            // absent there is sent blank.
            if (cloudHubService.Storage.HistoryPageCloudHubCache.CallHistoryEntries.Contains(item))
            {
                HistoryButtonUsbPacket historyButtonUsbPacket = new HistoryButtonUsbPacket
                {
                    Header = (byte) CloudHubSettings.Header.HistoryButtonStateReport,
                    PageNumber = 1,
                    ButtonNumber = (byte) index,
                    TextColor = CloudHubSettings.Colors[CloudHubSettings.Color.LightBlack]
                };
                string type;
                // Failed takes precedence over missed, and both use the red type colour. Other
                // calls get a direction word in the dark text colour.
                if (cloudHubCallHistoryEntry.originalEntry.IsFailed)
                {
                    type = "FAILED";
                    historyButtonUsbPacket.TypeColor = CloudHubSettings.Colors[CloudHubSettings.Color.MivXRed];
                }
                else if (cloudHubCallHistoryEntry.originalEntry.IsMissed)
                {
                    type = "MISSED";
                    historyButtonUsbPacket.TypeColor = CloudHubSettings.Colors[CloudHubSettings.Color.MivXRed];
                }
                else
                {
                    type = cloudHubCallHistoryEntry.IsOutgoing ? "OUTGOING" : "INCOMING";
                    historyButtonUsbPacket.TypeColor = CloudHubSettings.Colors[CloudHubSettings.Color.LightBlack];
                }

                historyButtonUsbPacket.Icon = (byte) GetIconByCallType(item.CallType);
                historyButtonUsbPacket.BackgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.WHITE];
                historyButtonUsbPacket.BorderColor = CloudHubSettings.Colors[CloudHubSettings.Color.LightGray];
                // Text fields are converted to fixed byte widths: 18 for the label, 25 for the
                // detail, 20 for the time, and 10 each for type and duration. The time field is
                // always built from an empty string.
                historyButtonUsbPacket.Label = cloudHubCallHistoryEntry.CloudHubDisplayLabel.GetBytes(18, true);
                historyButtonUsbPacket.Detail = item.ButtonContentString.GetBytes(25, true);
                historyButtonUsbPacket.Time = "".GetBytes(20, true);
                historyButtonUsbPacket.Type = type.GetBytes(10, true);
                string duration = FormatDuration(cloudHubCallHistoryEntry.originalEntry.Duration);
                historyButtonUsbPacket.Duration = duration.GetBytes(10, true);
                return historyButtonUsbPacket;
            }

            return BlankCloudHubButtonCache.Instance.ToCloudHubPacket(cloudHubService, index);
        }
    }
}
