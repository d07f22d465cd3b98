/*
 * Builds the USB packets for one row of the call-history page, where each row shows two history
 * entries side by side. The row turns its row index and page index into positions in the
 * CallHistoryEntries list and reads the left and right entries from there. Each entry becomes a
 * HistoryButtonUsbPacket, or a blank button packet when there is no usable entry. Callers can ask
 * for packets filtered by call type, by item or by list index, and every path ends in GetPacket
 * with either the left or the right device index. Row packets are refused with
 * NotSupportedException.
 */
using C9CloudHub.Contracts;
using C9CloudHub.Contracts.Elements;
using C9CloudHub.Contracts.Elements.Pages;
using C9CloudHub.Contracts.Packets;
using C9CloudHub.Contracts.Services;
using C9CloudHub.Elements.Buttons;
using MineTra.Contracts;
using DrameNix.Common.DialPadState;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using static C9CloudHub.Contracts.CloudHubSettings;

namespace C9CloudHub.Elements.Page
{
    public class CloudHubHistoryModeHistoryPageRow : CloudHubPageRowBase
    {
        /// <summary>
        /// History cache whose CallHistoryEntries list GetLeft and GetRight index into. GetPacket
        /// checks membership against the service's storage cache instead of this field.
        /// </summary>
        private readonly IHistoryPageCloudHubCache _historyPageCloudHubCache;

        /// <summary>
        /// Page of history being shown. Each page spans 16 list entries, so this shifts both list
        /// indices by 16 per page.
        /// </summary>
        private int _pageIndex;

        public CloudHubHistoryModeHistoryPageRow(IHistoryPageCloudHubCache historyPageCloudHubCache, int rowIndex, int pageIndex) : base(rowIndex)
        {
            _historyPageCloudHubCache = historyPageCloudHubCache;
            _pageIndex = pageIndex;
        }
        
        /// <summary>
        /// An empty targetCallTypes array means no filter. An empty slot still yields a packet, a
        /// blank one, so the button position gets drawn blank; an entry is otherwise sent only when
        /// its CallType is in the filter. Because this is an iterator, nothing is looked up until
        /// the sequence is enumerated.
        /// </summary>
        public override IEnumerable<Object> GenerateUsbPackets(ICloudHubService cloudHubService, CallType[] targetCallTypes)
        {
            var leftItem = GetLeft(cloudHubService);
            var rightItem = GetRight(cloudHubService);

            if (!targetCallTypes.Any() || leftItem == null || targetCallTypes.Contains(leftItem.CallType))
            {
                yield return GetPacket(cloudHubService, leftItem, LeftItemDeviceIndex);
            }
            if (!targetCallTypes.Any() || rightItem == null || targetCallTypes.Contains(rightItem.CallType))
            {
                yield return GetPacket(cloudHubService, rightItem, RightItemDeviceIndex);
            }
        }

        /// <summary>
        /// Items are matched by reference, against the current left entry first and then the right;
        /// one that is neither throws. A null item resolves to the left slot when that slot is also
        /// empty.
        /// </summary>
        public override Object GenerateButtonUsbPacket(ICloudHubService cloudHubService, IDialPadItem item)
        {
            var isLeft = false;
            if (item == GetLeft(cloudHubService))
            {
                isLeft = true;
            }
            else if (item != GetRight(cloudHubService))
            {
                throw new Exception("Item not in row");
            }

            return GetPacket(cloudHubService, item, isLeft ? LeftItemDeviceIndex : RightItemDeviceIndex);
        }

        /// <summary>
        /// Skips the membership check, so the caller decides which device index the item is drawn
        /// at.
        /// </summary>
        public Object GenerateButtonUsbPacket(ICloudHubService cloudHubService, IDialPadItem item, Boolean isLeft)
        {
            return GetPacket(cloudHubService, item, isLeft ? LeftItemDeviceIndex : RightItemDeviceIndex);
        }

        public override RowUsbPacket GenerateRowUsbPacket(ICloudHubService cloudHubService, IDialPadItem item)
        {
            throw new NotSupportedException("Row packets are not supported on the history page");
        }

        /// <summary>
        /// Matches a list index, not a device index. On page 1, row 2 answers to 18 (left) and 26
        /// (right); any other index throws InvalidDataException.
        /// </summary>
        public override Object GenerateUsbPacketAtIndex(ICloudHubService cloudHubService, Int32 itemIndex)
        {
            if (itemIndex == GetLeftItemListIndex(cloudHubService))
            {
                return GenerateButtonUsbPacket(cloudHubService, GetLeft(cloudHubService), true);
            }
            if (itemIndex == GetRightItemListIndex(cloudHubService))
            {
                return GenerateButtonUsbPacket(cloudHubService, GetRight(cloudHubService), false);
            }

            throw new InvalidDataException("Item mismatch");
        }

        protected override IDialPadItem GetLeft(ICloudHubService cloudHubService)
        {
            var leftIndex = GetLeftItemListIndex(cloudHubService);
            // An index past the end of the history yields null, which GetPacket turns into a blank
            // button.
            if (leftIndex < _historyPageCloudHubCache.CallHistoryEntries.Count)
            {
                return _historyPageCloudHubCache.CallHistoryEntries[leftIndex];
            }

            return null;
        }

        protected override IDialPadItem GetRight(ICloudHubService cloudHubService)
        {
            var rightIndex = GetRightItemListIndex(cloudHubService);
            if (rightIndex < _historyPageCloudHubCache.CallHistoryEntries.Count)
            {
                return _historyPageCloudHubCache.CallHistoryEntries[rightIndex];
            }

            return null;
        }
        protected override Int32 GetLeftItemListIndex(ICloudHubService cloudHubService)
        {
            // Row r on page p uses list index r + 16p, so row 3 of page 2 is entry 35; on page 0
            // it is simply the row index.
            return _pageIndex != 0 ? RowIndex + _pageIndex * 16 : RowIndex;
        }

        protected override Int32 GetRightItemListIndex(ICloudHubService cloudHubService)
        {
            // The right column sits eight entries after the left one, so row 3 of page 2 shows
            // entries 35 and 43.
            return GetLeftItemListIndex(cloudHubService) + 8;
        }

        /// <summary>
        /// Unlisted call types fall back to the Contacts icon. NonMulticastHoot and GroupBroadcast
        /// share the CloudPaging icon.
        /// </summary>
        private static Icon GetIconByCallType(CallType callType)
        {
            switch (callType)
            {
                case CallType.Group:
                    return Icon.Contacts;
                case CallType.Intercom:
                    return Icon.Wireless;
                case CallType.AudioBroadcast:
                    return Icon.AudioBroadcast;
                case CallType.NonMulticastHoot:
                    return Icon.CloudPaging;
                case CallType.TvAudio:
                    return Icon.CloudTVAudio;
                case CallType.ShoutDown:
                    return Icon.CloudDialTone;
                case CallType.GroupBroadcast:
                    return Icon.CloudPaging;
                case CallType.Composite:
                    return Icon.RingDown;
                default:
                    return Icon.Contacts;
            }
        }

        /// <summary>
        /// Missed, failed or busy calls, matched case-insensitively anywhere in the text, show no
        /// duration. Otherwise the text needs at least three space-separated parts, or indexing
        /// throws IndexOutOfRangeException. The h, m and s letters are stripped and the parts
        /// joined with colons, so "1h 5m 30s" becomes "1:5:30".
        /// </summary>
        private static String FormatDuration(String duration)
        {
            String f = duration.ToLower();
            if (f.Contains("missed") || f.Contains("failed") || f.Contains("busy"))
            {
                return String.Empty;
            }
            String[] sections = duration.Split(' ');
            String hours = sections[0].Replace("h", "");
            String mins = sections[1].Replace("m", "");
            String sec = sections[2].Replace("s", "");
            return hours + ":" + mins + ":" + sec;
        }

        protected override Object GetPacket(ICloudHubService cloudHubService, IDialPadItem item, Int32 index)
        {
            // Anything that is not a call-history entry is drawn as a blank button, because the
            // fields below are read from ICloudHubCallHistoryEntry.
            if (item == null || item == BlankDialPadItem.Instance || !(item is ICloudHubCallHistoryEntry entry))
            {
                return BlankCloudHubButtonCache.Instance.ToCloudHubPacket(cloudHubService, index);
            }

            // Only entries present in the service's history cache are drawn; an entry that is no
            // longer there falls through to a blank button.
            if (cloudHubService.Storage.HistoryPageCloudHubCache.CallHistoryEntries.Contains(item))
            {
                var p = new HistoryButtonUsbPacket
                {
                    Header = 0x83,
                    PageNumber = 0x01,
                    ButtonNumber = (Byte)index,
                    TextColor = CloudHubSettings.Colors[Color.WHITE]
                };

                // Failed takes precedence over busy, and busy over missed. Only a call with none
                // of these flags is labelled by its direction, in white.
                String type;
                if (entry.originalEntry.IsFailed)
                {
                    type = "FAILED";
                    p.TypeColor = CloudHubSettings.Colors[Color.RED];
                }
                else if (entry.originalEntry.IsBusy)
                {
                    type = "BUSY";
                    p.TypeColor = CloudHubSettings.Colors[Color.ORANGE];
                }
                else if (entry.originalEntry.IsMissed)
                {
                    type = "MISSED";
                    p.TypeColor = CloudHubSettings.Colors[Color.RED];
                }
                else
                {
                    type = entry.IsOutgoing ? "OUTGOING" : "INCOMING";
                    p.TypeColor = CloudHubSettings.Colors[Color.WHITE];
                }

                p.Icon = (Byte)GetIconByCallType(item.CallType);
                p.BackgroundColor = CloudHubSettings.Colors[Color.BLACK];
                p.BorderColor = CloudHubSettings.Colors[Color.DarkGray];
                p.Label = entry.CloudHubDisplayLabel.GetBytes(Constants.BUTTON_LABEL_MAX_CHARS, true);
                p.Detail = item.ButtonContentString.GetBytes(Constants.BUTTON_DETAILS_MAX_CHARS, true);
                // The time field is always sent as an empty string.
                p.Time = String.Empty.GetBytes(Constants.HISTORY_TIME_MAX_CHARS, true);
                p.Type = type.GetBytes(Constants.HISTORY_TYPE_MAX_CHARS, true);
                var durationString = FormatDuration(entry.originalEntry.Duration);
                p.Duration = durationString.GetBytes(Constants.HISTORY_DURATION_MAX_CHARS, true);
                return p;
            }

            return BlankCloudHubButtonCache.Instance.ToCloudHubPacket(cloudHubService, index);
        }
    }
}
