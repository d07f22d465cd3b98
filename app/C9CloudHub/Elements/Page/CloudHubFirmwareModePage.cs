/*
 * Defines the firmware-update page on display two, made of eight text-only rows that show status
 * messages and have no buttons. Each row keeps a FirmwareRowMessage that UpdateRow overwrites, and
 * the next packet generation reads it. A row with status None sends a blank-row packet. Any other
 * status sends a call-well packet carrying the message and a background colour chosen by level.
 * Every packet targets page number 2. The page ignores presses, reports no items and treats every
 * item as invalid for activity.
 */
using C9CloudHub.Contracts;
using C9CloudHub.Contracts.Elements.Pages;
using C9CloudHub.Contracts.Packets;
using C9CloudHub.Contracts.Services;
using MineTra.Contracts;
using DrameNix.Common.DialPadState;
using System;
using System.Collections.Generic;
using static C9CloudHub.Contracts.CloudHubSettings;

namespace C9CloudHub.Elements.Page
{
    /// <summary>
    /// Mutable holder for one row's current status and text.
    /// </summary>
    public class FirmwareRowMessage
    {
        public FirmwareStatusLevel StatusLevel { get; set; }
        public string Message { get; set; }
    }
    public class CloudHubFirmwareModeCallWellPageRow : CloudHubPageRowBase
    {
        /// <summary>
        /// Created once per row and changed in place by UpdateRow, so packet generation never sees
        /// it null.
        /// </summary>
        private FirmwareRowMessage _firmwareRowMessage;        
        public CloudHubFirmwareModeCallWellPageRow(int rowIndex) : base(rowIndex)
        {
            // Rows start at status None, which renders as a blank row until a status is set.
            _firmwareRowMessage = new FirmwareRowMessage { StatusLevel = FirmwareStatusLevel.None, Message = string.Empty };
        }
        /// <summary>
        /// Updates the firmware status and message, with color corresponding to the status. These changes will be proliferated 
        /// downstream.
        /// </summary>        
        public void UpdateRow(FirmwareStatusLevel statusLevel, string message)
        {            
            _firmwareRowMessage.StatusLevel = statusLevel;
            _firmwareRowMessage.Message = message;
        }
        public override IEnumerable<object> GenerateUsbPackets(ICloudHubService cloudHubService, CallType[] targetCallTypes)
        {
            // Status None sends a blank packet so that text left over from an earlier status is
            // cleared.
            if (_firmwareRowMessage.StatusLevel == FirmwareStatusLevel.None)
            {
                yield return new BlankRowPacket() { PageNumber = 2, Row = (byte)RowIndex }; //not shown on preview, but clear out row            
            }
            else
            {
                var packet = new SimpleCallWellUsbPacket(RowIndex, _firmwareRowMessage.Message);
                packet.PageNumber = 2;
                // Info, Warning and Alert each map to their own colour. Any other non-None level
                // keeps the packet's default background.
                switch (_firmwareRowMessage.StatusLevel)
                {
                    case FirmwareStatusLevel.Info:
                        packet.BackgroundColor = Colors[Color.Vermillion08];
                        break;
                    case FirmwareStatusLevel.Warning:
                        packet.BackgroundColor = Colors[Color.Yellow01];
                        break;
                    case FirmwareStatusLevel.Alert:
                        packet.BackgroundColor = Colors[Color.Red01];
                        break;
                }
                yield return packet;
            }
        }
        public override object GenerateButtonUsbPacket(ICloudHubService cloudHubService, IDialPadItem item)
        {
            throw new NotSupportedException(); //no buttons for these rows
        }
        public override RowUsbPacket GenerateRowUsbPacket(ICloudHubService cloudHubService, IDialPadItem item)
        {
            throw new NotSupportedException(); //no buttons for these rows
        }
        public override object GenerateUsbPacketAtIndex(ICloudHubService cloudHubService, int itemIndex)
        {
            throw new NotSupportedException(); //no buttons for these rows
        }
        protected override IDialPadItem GetRight(ICloudHubService cloudHubService)
        {
            return null; //no buttons on these rows
        }
        protected override IDialPadItem GetLeft(ICloudHubService cloudHubService)
        {
            return null; //no buttons on these rows
        }
        /// <summary>
        /// The index getters throw rather than returning a position, so any attempt to map cache
        /// positions onto these rows fails immediately.
        /// </summary>
        protected override int GetRightItemListIndex(ICloudHubService cloudHubService)
        {
            throw new NotSupportedException(); //no buttons for these rows
        }
        protected override int GetLeftItemListIndex(ICloudHubService cloudHubService)
        {
            throw new NotSupportedException(); //no buttons for these rows
        }
    }        
    public class CloudHubFirmwareModePage : CloudHubPageBase
    {
        private readonly ICloudHubService _cloudHubService;        
        public CloudHubFirmwareModePage(ICloudHubService cloudHubService)
        {
            _cloudHubService = cloudHubService;
            Title = "Firmware Update";
            // Eight rows with indexes 0 to 7, each blank until UpdateRow gives it a status.
            Rows = new List<ICloudHubPageRow>() {
                new CloudHubFirmwareModeCallWellPageRow(0),
                new CloudHubFirmwareModeCallWellPageRow(1), 
                new CloudHubFirmwareModeCallWellPageRow(2), 
                new CloudHubFirmwareModeCallWellPageRow(3), 
                new CloudHubFirmwareModeCallWellPageRow(4), 
                new CloudHubFirmwareModeCallWellPageRow(5), 
                new CloudHubFirmwareModeCallWellPageRow(6), 
                new CloudHubFirmwareModeCallWellPageRow(7),                
            };            
        }
        public override PageMode PageMode => PageMode.FirmwareMode;
        public override VirtualDevice TargetScreen => VirtualDevice.DisplayTwo;
        public override int MaxItemsToDisplay => 12;
        public override IDialPadItem GetItemAtIndex(int index)
        {
            return null; //no buttons on these rows
        }
        public override void ButtonPressed(ICloudHubService cloudHubService, int index, bool pressed)
        {
            //no buttons on these rows
        }
        public override bool IsValidForActivity(ICloudHubService cloudHubService, IDialPadItem item)
        {
            // Every item is reported as invalid for activity on this page.
            return false;
        }
        public override bool Sync(ICloudHubService cloudHubService)
        {
            return true;
        }       
    }
}
