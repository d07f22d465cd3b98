/*
 * Mirrors a group dial pad item's push-to-talk flag, label, content and audio device, and renders
 * them as a USB button packet. Sync copies the four values and returns true when any changed.
 * ToCloudHubPacket then shows idle blue with the default intercom device when push-to-talk is off.
 * When it is on, it shows red with the cached audio device.
 */
using System.Collections.Generic;
using System.Linq;
using MineTra.Contracts;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.DialPadState.CloudHub.Packet;
using DrameNix.Common.DialPadState;
using QuabeVia.Components.ButtonBoard.Usb.FloatCache;
using C9CallTypes.Group.Contracts;

namespace QuabeVia.Components.ButtonBoard.CloudHub.Buttons
{
    /// <summary>
    /// ConnectionState here is a plain bool holding Underlying.PushToTalk.
    /// </summary>
    public class GroupBroadCastCloudHubButtonCache :  CloudHubButtonCacheItem <bool, IGroupDialPadItem>
	{
	    public GroupBroadCastCloudHubButtonCache(IGroupDialPadItem underlying) : base(underlying)
	    {
	        
	    }

        #region Packet

        public override object ToCloudHubPacket(ICloudHubService cloudHubService, int buttonPageIndex)
	    {
	        //Buttons are always pointed to phone page 1
	        var packet = new ButtonUsbPacket
	        {
	            Header = (byte) ((byte) UsbPacketHeader.ReportButton | (byte)UsbPacketMask.SetPageNumber),
	            PageNumber = 0x01,
	            ButtonNumber = (byte) buttonPageIndex,
	            TextColor = CloudHubSettings.Colors[CloudHubSettings.Color.GreyDark],
	            BlinkBackgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.Black],
	            BlinkDutyCycle = 100,
	            BlinkRateHz = 1
	        };

	        packet.InfoLeft.TextColor = packet.TextColor;
	        uint backgroundColor;
	        uint borderColor;
	        
            string leftPayload = string.Empty;
            
            var LeftInfoItems = new List<CloudHubSettings.Icon>();
	        // The left icon is always Tb. No right icons are ever set, so both right slots stay 0.
	        LeftInfoItems.Add(CloudHubSettings.Icon.Tb);

	        // False means push-to-talk is off, i.e. the idle look.
	        if (!ConnectionState)
            {
                backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.BlueLight];
                borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.BlueBorder];

                leftPayload = cloudHubService.Storage.DefaultDeviceLookUp[MineTra.Contracts.CallType.Intercom].ToShortString();
            }
	        else
	        {
                backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.Red];
	            borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.WhiteBorder];

               // AudioDeviceTarget comes from the last Sync.
               leftPayload = AudioDeviceTarget.ToShortString();

	        }
	        
	        //Setup packet
	        packet.BackgroundColor = backgroundColor;
	        packet.BorderColor = borderColor;

	        packet.InfoLeft.Opacity = 255;

	        packet.Label = ButtonLabel.GetBytes(18, true);
	        packet.Detail = ButtonContent.GetBytes(25, true);
	        packet.InfoLeft.Info = leftPayload.GetBytes(4, true);
	        // The right info is always an empty 10-byte field.
	        packet.InfoRight.Info = string.Empty.GetBytes(10, true);

	        packet.InfoLeft.Icon = new byte[1];
	        packet.InfoRight.Icon = new byte[2];
            
            var leftInfo = LeftInfoItems.Take(1).ToList();

	        for (var i = 0; i < leftInfo.Count; i++)
	        {
	            packet.InfoLeft.Icon[i] = (byte) leftInfo[i];
	        }
            
	        return packet;
	    }

	    /// <summary>
	    /// This button type produces no Sym button state.
	    /// </summary>
	    public override object ToSymButtonState(ICloudHubService cloudHubService)
	    {
	        return null;
	    }

        #endregion

        #region Sync

	    /// <summary>
	    /// Call this before ToCloudHubPacket. Push-to-talk, label, content and device are each
	    /// copied when they differ, and any difference returns true.
	    /// </summary>
	    public override bool Sync(ICloudHubService cloudHubService)
	    {
	        bool isBad = false;

	        if (ConnectionState != Underlying.PushToTalk)
	        {
	            ConnectionState = Underlying.PushToTalk;
	            isBad = true;
	        }

            if (ButtonLabel != Underlying.ButtonLabel)
            {
                ButtonLabel = Underlying.ButtonLabel;
                isBad = true;
            }

	        if (ButtonContent != Underlying.ButtonContentString)
	        {
	            ButtonContent = Underlying.ButtonContentString;
	            isBad = true;
	        }

	        if (AudioDeviceTarget != Underlying.AudioDeviceType)
	        {
	            AudioDeviceTarget = Underlying.AudioDeviceType;
	            isBad = true;
	        }

            return isBad;
	    }

        #endregion
	}
}
