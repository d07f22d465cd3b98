/*
 * Keeps a cached snapshot of a non-multicast hoot view model and renders that snapshot in two
 * forms: a USB button packet with colours, blink, text and icons, and a protocol ButtonState
 * record. Sync copies the connection state, label, talker flag, content, volume and audio device
 * from the underlying model into the cached fields and reports whether any of them differed. Both
 * renderers read only those cached fields, plus the default device stored for NonMulticastHoot, so
 * their output reflects the most recent Sync.
 */
using System;
using System.Linq;
using C9CloudHub.Contracts;
using C9CloudHub.Contracts.Packets;
using C9CloudHub.Contracts.Services;
using C9CallTypes.Hoot;
using MineTra.Contracts;
using C9StateMachine;
using QuabeVia.Components.ButtonBoard.Usb.FloatCache;
using C9LocalController.Protocol;
using ButtonType = C9LocalController.Protocol.ButtonType;
using ProtocolConnectionState = C9LocalController.Protocol.ConnectionState;

namespace C9CloudHub.Elements.Buttons
{
    public class HootCloudHubButtonCache : CloudHubButtonCacheItem<HootState, NonMultiCastHootViewModel>
    {
        public HootCloudHubButtonCache(NonMultiCastHootViewModel underlying) : base(underlying) { }
        public override object ToCloudHubPacket(ICloudHubService cloudHubService, int buttonPageIndex)
        {
            var packet = new ButtonUsbPacket();
            // The header starts at 0x01 and has the commit bit OR'd in once the fixed defaults are
            // set.
            packet.Header = 0x01;
            packet.PageNumber = 0x01;
            packet.ButtonNumber = (byte)buttonPageIndex;
            packet.TextColor = CloudHubSettings.Colors[CloudHubSettings.Color.TextWhite];
            packet.BlinkBackgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.BLACK];
            packet.BlinkDutyCycle = 100;
            packet.BlinkRateHz = 1;
            packet.Header |= UsbPacketBytes.CommitBit;

            // The left info text starts with the same white as the main text; only the Offline
            // branch overrides both to black.
            packet.InfoLeft.TextColor = packet.TextColor;
            uint bgColInt, borderColInt;
            // The device text defaults to the cached AudioDeviceTarget. The Active branch replaces
            // it with the stored default device for NonMulticastHoot, and Offline blanks it.
            var volumeDeviceType = AudioDeviceTarget.ToShortString();

            var rightIcons = new System.Collections.Generic.List<CloudHubSettings.Icon>();
            // Nothing assigns contactIcon afterwards, so the right info text is always encoded
            // from an empty string.
            var contactIcon = string.Empty;
            // The single left icon depends on volume: a Volume of 0 gives VolumeOff and a Volume
            // of 1 gives VolumeOn.
            var leftIcons = new System.Collections.Generic.List<CloudHubSettings.Icon> {
                    Volume < 1 ? CloudHubSettings.Icon.VolumeOff : CloudHubSettings.Icon.VolumeOn
                 };

            if (IsTalker) rightIcons.Add(CloudHubSettings.Icon.UserFriends);

            // When offline, the text is black on a black background with a hidden border. The
            // icons switch to their offline variants, and the right list is rebuilt so a talker
            // shows UserFriendsOffline instead of UserFriends.
            if (ConnectionState.Equals(HootState.Offline))
            {
                bgColInt = CloudHubSettings.Colors[CloudHubSettings.Color.BLACK];
                borderColInt = CloudHubSettings.Colors[CloudHubSettings.Color.HiddenColour];
                packet.TextColor = CloudHubSettings.Colors[CloudHubSettings.Color.BLACK];
                packet.InfoLeft.TextColor = CloudHubSettings.Colors[CloudHubSettings.Color.BLACK];
                volumeDeviceType = string.Empty;
                leftIcons[0] = Volume < 1 ? CloudHubSettings.Icon.VolumeMuteOffline : CloudHubSettings.Icon.VolumeOffline;
                rightIcons.Clear();
                if (IsTalker) rightIcons.Add(CloudHubSettings.Icon.UserFriendsOffline);
            }
            else if (ConnectionState.Equals(HootState.Active))
            {
                bgColInt = borderColInt = CloudHubSettings.Colors[CloudHubSettings.Color.GREEN];
                volumeDeviceType = cloudHubService.Storage.DefaultDeviceLookUp[CallType.NonMulticastHoot].ToShortString();
            }
            else if (ConnectionState.Equals(HootState.IBusy))
            {
                bgColInt = CloudHubSettings.Colors[CloudHubSettings.Color.WHITE];
                borderColInt = CloudHubSettings.Colors[CloudHubSettings.Color.GRAY];
                // ApplyBlink returns a packet, and the code keeps using that returned packet, so
                // the result must be reassigned.
                packet = packet.ApplyBlink(CloudHubSettings.Color.Halfwhite);
            }
            else if (ConnectionState.Equals(HootState.UBusy))
            {
                bgColInt = CloudHubSettings.Colors[CloudHubSettings.Color.Crimson];
                borderColInt = CloudHubSettings.Colors[CloudHubSettings.Color.DarkCrimson];
                packet = packet.ApplyBlink(CloudHubSettings.Color.HalfRed);
            }
            else
            {
                // Any state not matched above gets the same white and gray scheme as IBusy, but
                // without blink.
                bgColInt = CloudHubSettings.Colors[CloudHubSettings.Color.WHITE];
                borderColInt = CloudHubSettings.Colors[CloudHubSettings.Color.GRAY];
            }

            packet.BackgroundColor = bgColInt;
            packet.BorderColor = borderColInt;
            packet.InfoLeft.Opacity = 0xFF;

            packet.Label = ButtonLabel.GetBytes(Constants.BUTTON_LABEL_MAX_CHARS);
            packet.Detail = ButtonContent.GetBytes(Constants.BUTTON_DETAILS_MAX_CHARS);
            packet.InfoLeft.Info = volumeDeviceType.GetBytes(Constants.BUTTON_LEFT_INFO_MAX_CHARS);
            packet.InfoRight.Info = contactIcon.GetBytes(Constants.BUTTON_RIGHT_INFO_MAX_CHARS);

            // The icon slots are fixed at one on the left and two on the right. Take caps each
            // list at those sizes, so the loops cannot overrun, and unused slots stay 0. For
            // example, a single talker icon fills slot 0 and leaves slot 1 as 0.
            packet.InfoLeft.Icon = new byte[1];
            packet.InfoRight.Icon = new byte[2];

            var validLeftIcons = leftIcons.Take(1).ToList();
            var validRightIcons = rightIcons.Take(2).ToList();

            for (var index = 0; index < validLeftIcons.Count; index++)
                packet.InfoLeft.Icon[index] = (byte)validLeftIcons[index];

            for (var index = 0; index < validRightIcons.Count; index++)
                packet.InfoRight.Icon[index] = (byte)validRightIcons[index];

            return packet;
        }

        public override object ToSymButtonState(ICloudHubService cloudHubService)
        {
            // CallStartTime is the call start converted to UTC and expressed in milliseconds since
            // the Unix epoch.
            var output = new ButtonState
            {
                Type = ButtonType.Hoot,
                C9RefNumber = Underlying.C9RefNum,
                Label = ButtonLabel,
                IsMuted = Underlying.IsMuted,
                Volume = Volume,
                Device = cloudHubService.Storage.DefaultDeviceLookUp[CallType.NonMulticastHoot].ToShortString(),
                CallStartTime = (Underlying.CallDurationStartTime.ToUniversalTime() - new DateTime(1970, 1, 1)).TotalMilliseconds,
            };

            // A null content leaves Detail at whatever ButtonState initialises it to.
            if (ButtonContent != null)
                output.Detail = ButtonContent;

            // HootState maps one-to-one onto the protocol states, except that any unmatched state
            // becomes Idle. Offline also blanks the device set in the initialiser.
            if (ConnectionState.Equals(HootState.Offline))
            {
                output.ConnectionState = ProtocolConnectionState.Offline;
                output.Device = string.Empty;
            }
            else if (ConnectionState.Equals(HootState.Active))
                output.ConnectionState = ProtocolConnectionState.Active;
            else if (ConnectionState.Equals(HootState.IBusy))
                output.ConnectionState = ProtocolConnectionState.IBusy;
            else if (ConnectionState.Equals(HootState.UBusy))
                output.ConnectionState = ProtocolConnectionState.UBusy;
            else // standby and online are essentially the same thing in this context
                output.ConnectionState = ProtocolConnectionState.Idle;

            return output;
        }

        /// <summary>
        /// Each watched field is compared with the model and overwritten when it differs, and a
        /// single change is enough to return true.
        /// </summary>
        public override bool Sync(ICloudHubService cloudHubService)
        {
            var output = false;

            // The connection state is compared with AreEqual, while the other fields use the !=
            // operator.
            if (!ConnectionState.AreEqual(Underlying.State))
            {
                ConnectionState = Underlying.State;
                output = true;
            }

            if (ButtonLabel != Underlying.ButtonLabel)
            {
                ButtonLabel = Underlying.ButtonLabel;
                output = true;
            }

            // A missing model or button counts as not a talker, so a null never reaches the cached
            // flag.
            if (IsTalker != (Underlying?.Button?.IsTalker ?? false))
            {
                IsTalker = Underlying?.Button?.IsTalker ?? false;
                output = true;
            }

            if (ButtonContent != Underlying.ButtonContentString)
            {
                ButtonContent = Underlying.ButtonContentString;
                output = true;
            }

            // GetVolume is called twice, once to compare and once to store.
            if (Volume != Underlying.GetVolume())
            {
                Volume = Underlying.GetVolume();
                output = true;
            }

            if (AudioDeviceTarget != Underlying.AudioDeviceType)
            {
                AudioDeviceTarget = Underlying.AudioDeviceType;
                output = true;
            }

            return output;
        }
    }
}
