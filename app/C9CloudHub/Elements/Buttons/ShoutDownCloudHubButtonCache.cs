/*
 * Keeps a cached copy of one shout-down button's view-model fields and renders it three ways: a
 * button USB packet, a volume-row USB packet and a protocol ButtonState. Sync copies each changed
 * field from the underlying view model and reports whether any field changed. The renderers read
 * mostly cached fields plus hub storage, so they reflect the view model as of the last Sync,
 * although ToSymButtonState also reads a few values directly from the view model. Colours, blink
 * and device text are chosen per shout-down state. Sync holds back a state change while the view
 * model reports RxActivityHanging.
 */
using C9CallTypes.ShoutDown;
using C9CloudHub.Contracts;
using C9CloudHub.Contracts.Packets;
using C9CloudHub.Contracts.Services;
using C9LocalController.Protocol;
using ButtonType = C9LocalController.Protocol.ButtonType;
using MineTra.Contracts;
using C9StateMachine;
using QuabeVia.Components.ButtonBoard.Usb.FloatCache;
using System;
using System.Collections.Generic;
using System.Linq;
using static C9CloudHub.Contracts.CloudHubSettings;
using ProtoConnectionState = C9LocalController.Protocol.ConnectionState;
using ShoutDownButtonUsbPacket = C9CloudHub.Contracts.Packets.ButtonUsbPacket;
using VolumeButtonUsbPacket = C9CloudHub.Contracts.Packets.VolumeUsbPacket;

namespace C9CloudHub.Elements.Buttons
{
    public class ShoutDownCloudHubButtonCache : CloudHubButtonCacheItem<ShoutDownState, ShoutDownViewModel>
    {
        /// <summary>
        /// Initializes a new instance of the ShoutDownCloudHubButtonCache class.
        /// </summary>
        public ShoutDownCloudHubButtonCache(ShoutDownViewModel underlying) : base(underlying) { }

        /// <summary>
        /// Uses the same layout as the ring-down button packet: white text, 100% duty and 1 Hz
        /// blink defaults, page 1, buttonPageIndex cast to a byte, then state colours, byte-encoded
        /// strings and icons.
        /// </summary>
        public override object ToCloudHubPacket(ICloudHubService cloudHubService, int buttonPageIndex)
        {
            ShoutDownButtonUsbPacket packet = new ShoutDownButtonUsbPacket()
            {
                Header = 0x01,
                PageNumber = 1,
                ButtonNumber = (byte)buttonPageIndex,
                TextColor = CloudHubSettings.Colors[CloudHubSettings.Color.WHITE],
                BlinkBackgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.BLACK],
                BlinkDutyCycle = 100,
                BlinkRateHz = 1,
            };
            // ORing the commit bit in after construction gives the same header as 0x01 combined
            // with the commit bit. InfoLeft text colour is set here once and not copied again
            // later, so the Offline branch has to grey it itself.
            packet.Header |= UsbPacketBytes.CommitBit;
            packet.InfoLeft.TextColor = packet.TextColor;
            //Colors - LED , Border
            uint backgroundColor, borderColor;

            // Device text starts as the cached target; Active replaces it and Offline clears it.
            string device = AudioDeviceTargetExtensions.ToShortString(this.AudioDeviceTarget);
            List<Icon> infoLeftIcon = new List<Icon>();
            // Right info text is always empty for this button.
            string infoRightInfo = string.Empty;

            List<Icon> volumeIcon = new List<Icon>();
            // Volume below 1 picks the shout-down off icon. Exactly one entry is added, so the
            // Offline branch can overwrite index 0.
            if (this.Volume < 1)
            {
                volumeIcon.Add(Icon.SdOffVolumeActiveScreen);
            }
            else
            {
                volumeIcon.Add(Icon.SdOnVolumeActiveScreen);
            }

            // Only the priority icon is possible here; this button has no privacy icon.
            if (this.IsPriority)
            {
                infoLeftIcon.Add(Icon.Priority);
            }

            // update button color based on connection State
            if (this.ConnectionState.Equals(ShoutDownState.Offline))
            {
                // Offline gives a black background, grey border, dark grey text, empty device
                // text, the offline-screen volume icon and no priority icon.
                backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.BLACK];
                borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.GRAY];
                packet.TextColor = CloudHubSettings.Colors[CloudHubSettings.Color.DarkGrey];
                packet.InfoLeft.TextColor = CloudHubSettings.Colors[CloudHubSettings.Color.DarkGrey];
                device = string.Empty;
                volumeIcon[0] = this.Volume < 1 ? Icon.SdOffVolumeOfflineScreen : Icon.SdOnVolumeOfflineScreen;
                infoLeftIcon.Clear();
            }
            else if (this.ConnectionState.Equals(ShoutDownState.Active))
            {
                // Active is solid DodgerBlue for both background and border. Its device text is
                // built from the selected device together with the storage default shout-down
                // device.
                backgroundColor = borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.DodgerBlue];
                device = AudioDeviceAvailableExtensions.ToShortString(this.AudiodeviceSelected, cloudHubService.Storage.DefaultDeviceLookUp[CallType.ShoutDown]);
            }
            else if (this.ConnectionState.Equals(ShoutDownState.IBusy))
            {
                // IBusy blinks turquoise and keeps the cached device text.
                backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.BrightTurquoise];
                borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.FadeTurquoise];
                packet = packet.ApplyBlink(CloudHubSettings.Color.Turquoise, false);
            }
            else if (this.ConnectionState.Equals(ShoutDownState.UBusy))
            {
                // UBusy blinks magenta for priority buttons and orange otherwise, and keeps the
                // cached device text.
                if (this.IsPriority)
                {
                    backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.BrightMangenta];
                    borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.FadeMangenta];
                    packet = packet.ApplyBlink(CloudHubSettings.Color.Mangenta, false);
                }
                else
                {
                    backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.BrightOrange];
                    borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.FadeOrange];
                    packet = packet.ApplyBlink(CloudHubSettings.Color.ORANGE, false);
                }
            }
            else
            {
                // Any other state falls back to solid turquoise.
                backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.BrightTurquoise];
                borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.FadeTurquoise];
            }

            packet.BackgroundColor = backgroundColor;
            packet.BorderColor = borderColor;
            packet.InfoLeft.Opacity = 255;

            packet.Label = this.ButtonLabel.GetBytes(Constants.BUTTON_LABEL_MAX_CHARS);
            packet.Detail = this.ButtonContent.GetBytes(Constants.BUTTON_DETAILS_MAX_CHARS);
            packet.InfoLeft.Info = device.GetBytes(Constants.BUTTON_LEFT_INFO_MAX_CHARS);
            packet.InfoRight.Info = infoRightInfo.GetBytes(Constants.BUTTON_RIGHT_INFO_MAX_CHARS);
            // The left icon field is one byte and the right field is two bytes. Take keeps the
            // loops inside those arrays, and unused slots stay zero.
            packet.InfoLeft.Icon = new byte[1];
            packet.InfoRight.Icon = new byte[2];

            List<Icon> volumeIcons = volumeIcon.Take(1).ToList();
            List<Icon> infoIcons = infoLeftIcon.Take(2).ToList();

            // The volume icon fills the left slot, and the priority icon, when present, fills
            // right slot 0.
            for (int i = 0; i < volumeIcons.Count; i++)
            {
                packet.InfoLeft.Icon[i] = (byte)volumeIcons[i];
            }
            for (int i = 0; i < infoIcons.Count; i++)
            {
                packet.InfoRight.Icon[i] = (byte)infoIcons[i];
            }

            return packet;
        }

        /// <summary>
        /// Label, volume and detail come from the cache, while the reference number, mute flag and
        /// call start time are read directly from the view model. CallStartTime is milliseconds
        /// since the Unix epoch in UTC, and ToUniversalTime treats an Unspecified-kind value as
        /// local time. For example, a start of 1970-01-01 00:00:02 UTC gives 2000.
        /// </summary>
        public override object ToSymButtonState(ICloudHubService cloudHubService)
        {
            ButtonState symButtonState = new ButtonState()
            {
                Type = ButtonType.ShoutDown,
                C9RefNumber = this.Underlying.C9RefNum,
                Label = this.ButtonLabel,
                IsMuted = this.Underlying.IsMuted,
                Volume = this.Volume,
                CallStartTime = (this.Underlying.CallDurationStartTime.ToUniversalTime() - new DateTime(1970, 1, 1)).TotalMilliseconds
            };

            // Detail is assigned only when the content is non-null; otherwise the ButtonState
            // keeps its default.
            if (this.ButtonContent != null)
            {
                symButtonState.Detail = this.ButtonContent;
            }

            // Offline gets empty device text. Active shows the storage default shout-down device,
            // not the selected device used on the button packet. IBusy and UBusy show the cached
            // target. Any other state maps to Idle and leaves Device unset.
            if (this.ConnectionState.Equals(ShoutDownState.Offline))
            {
                symButtonState.ConnectionState = ProtoConnectionState.Offline;
                symButtonState.Device = string.Empty;
            }
            else if (this.ConnectionState.Equals(ShoutDownState.Active))
            {
                symButtonState.ConnectionState = ProtoConnectionState.Active;
                symButtonState.Device = cloudHubService.Storage.DefaultDeviceLookUp[CallType.ShoutDown].ToShortString();
            }
            else if (this.ConnectionState.Equals(ShoutDownState.IBusy))
            {
                symButtonState.ConnectionState = ProtoConnectionState.IBusy;
                symButtonState.Device = AudioDeviceTargetExtensions.ToShortString(this.AudioDeviceTarget);
            }
            else if (this.ConnectionState.Equals(ShoutDownState.UBusy))
            {
                symButtonState.ConnectionState = ProtoConnectionState.UBusy;
                symButtonState.Device = AudioDeviceTargetExtensions.ToShortString(this.AudioDeviceTarget);
            }
            else
            {
                symButtonState.ConnectionState = ProtoConnectionState.Idle;
            }

            return symButtonState;
        }

        /// <summary>
        /// Return the volume bytes needed for the Cloud Hub
        /// </summary>
        public override object ToVolumeCloudHubPacket(ICloudHubService cloudHubService, int rowIndex)
        {
            // Builds the volume-row packet for page 1, with rowIndex cast to a byte; the commit
            // bit is ORed into the header just below.
            VolumeButtonUsbPacket packet = new VolumeButtonUsbPacket()
            {
                Header = 0x06,
                PageNumber = 1,
                Row = (byte)rowIndex,
                TextColor = CloudHubSettings.Colors[CloudHubSettings.Color.WHITE],
            };
            packet.Header |= UsbPacketBytes.CommitBit;
            packet.Label = this.ButtonLabel.GetBytes(Constants.VOLUME_LABEL_MAX_CHARS);
            packet.Info = this.ButtonContent.GetBytes(Constants.VOLUME_INFO_MAX_CHARS);
            // Type is 1 (adjust) when storage enables adjust mode for right-column buttons, and 0
            // (absolute) otherwise.
            const int AdjustMode = 1, AbsoluteMode = 0; // 0 abosolute 1 adjust
            packet.Type = cloudHubService.Storage.IsAdjustVolumeRightColumnButtons ? (byte)AdjustMode : (byte)AbsoluteMode;
            // The cached volume is cast directly to a byte for the level.
            packet.VolumeLevel = (byte)this.Volume;

            // The background follows the state, and only Offline changes the text colour. UBusy
            // uses orange regardless of priority, and this packet never blinks.
            if (this.ConnectionState.Equals(ShoutDownState.Offline))
            {
                packet.BackgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.BLACK];
                packet.TextColor = CloudHubSettings.Colors[CloudHubSettings.Color.DarkGrey];
            }
            else if (this.ConnectionState.Equals(ShoutDownState.Active))
            {
                packet.BackgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.DodgerBlue];
            }
            else if (this.ConnectionState.Equals(ShoutDownState.IBusy))
            {
                packet.BackgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.BrightTurquoise];
            }
            else if (this.ConnectionState.Equals(ShoutDownState.UBusy))
            {
                packet.BackgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.BrightOrange];
            }
            else
            {
                packet.BackgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.BrightTurquoise];
            }

            // The left icon shows on for volume above 0 and off at 0; the right icon is always the
            // unsupported value.
            packet.LeftIcon = (byte)(this.Volume > 0 ? Icon.SdOnVolumeOnlineScreen : Icon.SdOffVolumeOnlineScreen);
            packet.RightIcon = (byte)Icon.Unsupported;

            return packet;
        }

        /// <summary>
        /// Check for changes in properties that may affect hardware
        /// </summary>
        /// <param name="cloudHubService"></param>
        /// <returns>true if something changed that affects hardware</returns>
        public override bool Sync(ICloudHubService cloudHubService)
        {
            // All checks run and set badge, so one call refreshes every changed field.
            bool badge = false;

            // While RxActivityHanging is true, the cached state stays as it is and is not flagged,
            // though the other fields still sync. A later call made after the flag clears picks up
            // the new state.
            if (!this.ConnectionState.AreEqual(this.Underlying.State) && !this.Underlying.RxActivityHanging)
            {
                this.ConnectionState = this.Underlying.State;
                badge = true;
            }

            if (this.ButtonLabel != this.Underlying.ButtonLabel)
            {
                this.ButtonLabel = this.Underlying.ButtonLabel;
                badge = true;
            }

            // message priority changed
            if (this.IsPriority != this.Underlying.Priority)
            {
                this.IsPriority = this.Underlying.Priority;
                badge = true;
            }

            if (this.ButtonContent != this.Underlying.ButtonContentString)
            {
                this.ButtonContent = this.Underlying.ButtonContentString;
                badge = true;
            }

            // GetVolume is read once for the comparison and again for the stored value.
            if (this.Volume != this.Underlying.GetVolume())
            {
                this.Volume = this.Underlying.GetVolume();
                badge = true;
            }

            // The selected device feeds the Active device text on the button packet.
            if (this.AudiodeviceSelected != this.Underlying.AudioDeviceSelected)
            {
                this.AudiodeviceSelected = this.Underlying.AudioDeviceSelected;
                badge = true;
            }

            // The device type is copied in every state, with no hold rule like the one on
            // ring-down buttons.
            if (this.AudioDeviceTarget != this.Underlying.AudioDeviceType)
            {
                this.AudioDeviceTarget = this.Underlying.AudioDeviceType;
                badge = true;
            }

            return badge;
        }
    }
}
