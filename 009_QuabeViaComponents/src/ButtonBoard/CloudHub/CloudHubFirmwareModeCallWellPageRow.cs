/*
 * Renders one row of the firmware-update page, either as a single coloured message line or as a
 * blank row when there is nothing to show. UpdateRow stores a status level and a text in the row's
 * message object, and GenerateUsbPackets reads them later to emit one packet for page 2 with the
 * background colour chosen by the level. The button, item-index and neighbour members do not apply
 * to this row: they throw NotSupportedException or return null.
 */
using System;
using System.Collections.Generic;
using MineTra.Contracts;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.DialPadState.CloudHub.Packet;

namespace QuabeVia.Components.ButtonBoard.CloudHub
{
    /// <summary>
    /// None means the row is blank, while Info, Warning and Alert each select their own background
    /// colour in GenerateUsbPackets.
    /// </summary>
    public enum FirmwareStatusLevel { None, Info, Warning, Alert }
    public class FirmwareRowMessage
    {
        public FirmwareStatusLevel StatusLevel { get; set; }
        public string Message { get; set; }
    }

    public class CloudHubFirmwareModeCallWellPageRow : CloudHubPageRowBase
    {
        /// <summary>
        /// The message starts as None with an empty string, so a new row renders blank until
        /// UpdateRow is called.
        /// </summary>
        private FirmwareRowMessage _firmwareRowMessage;

        public CloudHubFirmwareModeCallWellPageRow(int rowIndex) : base(rowIndex)
        {
            _firmwareRowMessage = new FirmwareRowMessage
            {
                StatusLevel = FirmwareStatusLevel.None,
                Message = string.Empty
            };
        }

        /// <summary>
        /// Both fields are overwritten in place, and the new text reaches the device only when
        /// packets are next generated for this row.
        /// </summary>
        public void UpdateRow(FirmwareStatusLevel statusLevel, string message)
        {
            _firmwareRowMessage.StatusLevel = statusLevel;
            _firmwareRowMessage.Message = message;
        }

        public override IEnumerable<object> GenerateUsbPackets(ICloudHubService cloudHubService, CallType[] targetCallTypes)
        {
            // A None level yields one BlankRowPacket and stops, and any stored message text is
            // ignored.
            if(_firmwareRowMessage.StatusLevel == FirmwareStatusLevel.None)
            {
                yield return new BlankRowPacket {PageNumber = 2, Row = (byte) RowIndex};
                yield break;
            }
            // Example: row 3 set to Warning with some text yields one SimpleCallWellUsbPacket for
            // row 3 of page 2, coloured with FirmwareWarningMessage.
            var packet = new SimpleCallWellUsbPacket(RowIndex, _firmwareRowMessage.Message) { PageNumber = 2 };

            // Only the three non-None levels set a colour, and any other value leaves the packet's
            // background unchanged.
            switch (_firmwareRowMessage.StatusLevel)
            {
                case FirmwareStatusLevel.Info:
                    packet.BackgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.FirmwareInfoMessage];
                    break;
                case FirmwareStatusLevel.Warning:
                    packet.BackgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.FirmwareWarningMessage];
                    break;
                case FirmwareStatusLevel.Alert:
                    packet.BackgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.FirmwareAlertMessage];
                    break;
            }
            yield return packet;
        }
        
        /// <summary>
        /// This row has no items, so every per-item packet request throws NotSupportedException.
        /// </summary>
        public override object GenerateButtonUsbPacket(ICloudHubService cloudHubService, IDialPadItem item)
        {
            throw new NotSupportedException();
        }

        public override RowUsbPacket GenerateRowUsbPacket(ICloudHubService cloudHubService, IDialPadItem item)
        {
            throw new NotSupportedException();
        }
        
        public override object GenerateUsbPacketAtIndex(ICloudHubService cloudHubService, int itemIndex)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Both neighbours are null because a firmware message row holds no items to either side.
        /// </summary>
        protected override IDialPadItem GetRight(ICloudHubService cloudHubService)
        {
            return null;
        }

        protected override IDialPadItem GetLeft(ICloudHubService cloudHubService)
        {
            return null;
        }

        /// <summary>
        /// The item-list indexes throw instead of returning a value, so callers must not ask this
        /// row for neighbour positions.
        /// </summary>
        protected override int GetRightItemListIndex(ICloudHubService cloudHubService)
        {
            throw new NotSupportedException();
        }

        protected override int GetLeftItemListIndex(ICloudHubService cloudHubService)
        {
            throw new NotSupportedException();
        }
    }
}
