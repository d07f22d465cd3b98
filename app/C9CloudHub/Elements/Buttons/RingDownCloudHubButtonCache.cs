/*
 * Keeps a cached copy of one ring-down button's view-model fields and turns that copy into a
 * button USB packet for the hub. Sync copies each field from the underlying view model and reports
 * whether anything changed. ToCloudHubPacket reads only the cached fields plus hub storage, so
 * Sync has to run first for the packet to reflect the current view model. The cached ring-down
 * state picks the packet's colours, blink, device text and icons. ToSymButtonState returns null
 * for this button type.
 */
using C9CallTypes.RingDown;
using C9CloudHub.Contracts;
using C9CloudHub.Contracts.Packets;
using C9CloudHub.Contracts.Services;
using MineTra.Contracts;
using C9StateMachine;
using QuabeVia.Components.ButtonBoard.Usb.FloatCache;
using System.Collections.Generic;
using System.Linq;
using static C9CloudHub.Contracts.CloudHubSettings;
using RingDownButtonUsbPacket = C9CloudHub.Contracts.Packets.ButtonUsbPacket;

namespace C9CloudHub.Elements.Buttons
{
    /// <summary>
    /// The generic arguments fix the state type and the view-model type that this cache reads from.
    /// </summary>
    public class RingDownCloudHubButtonCache : CloudHubButtonCacheItem<RingDownState, RingDownViewModel>
    {
        /// <summary>
        /// Initializes a new instance of the RingDownCloudHubButtonCache class.
        /// </summary>
        public RingDownCloudHubButtonCache(RingDownViewModel underlying) : base(underlying) { }

        /// <summary>
        /// Builds the packet from cached fields in three steps: white-on-black defaults with a 100%
        /// duty, 1 Hz blink setup, then state-specific colours and device text, then fixed-length
        /// byte fields and icon slots. The page number is always 1, and buttonPageIndex is cast to
        /// a byte, so only values 0 to 255 map directly to a button number.
        /// </summary>
        public override object ToCloudHubPacket(ICloudHubService cloudHubService, int buttonPageIndex)
        {
            // The commit bit is ORed into the header here. The text colour and blink defaults stay
            // unless a state branch below changes them.
            RingDownButtonUsbPacket packet = new RingDownButtonUsbPacket()
            {
                Header = (byte)(0x01 | UsbPacketBytes.CommitBit),
                PageNumber = 1,
                ButtonNumber = (byte)buttonPageIndex,
                TextColor = CloudHubSettings.Colors[CloudHubSettings.Color.WHITE],
                BlinkBackgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.BLACK],
                BlinkDutyCycle = 100,
                BlinkRateHz = 1
            };

            //Colors - LED , Border
            uint backgroundColor, borderColor;

            // Device text defaults to the cached target; several state branches replace it with
            // the storage default ring-down device or clear it.
            string device = AudioDeviceTargetExtensions.ToShortString(this.AudioDeviceTarget);
            List<Icon> infoLeftIcon = new List<Icon>();
            // The right info text is never filled in, so an empty string is encoded into that
            // field.
            string infoRightInfo = string.Empty;

            List<Icon> volumeIcon = new List<Icon>();
            // Volume below 1 selects the off icon: 0 gives RdOffVolumeActiveScreen, and 1 or more
            // gives RdOnVolumeActiveScreen. Exactly one entry is added, which the Offline branch
            // relies on when it overwrites index 0.
            if (this.Volume < 1)
            {
                volumeIcon.Add(Icon.RdOffVolumeActiveScreen);
            }
            else
            {
                volumeIcon.Add(Icon.RdOnVolumeActiveScreen);
            }

            // Priority is added before privacy, so when both are set the two right icon slots hold
            // Priority then Privacy.
            if (this.IsPriority)
            {
                infoLeftIcon.Add(Icon.Priority);
            }

            if (this.IsPrivacy)
            {
                infoLeftIcon.Add(Icon.Privacy);
            }

            // Define Led light colors based on ringdown states
            if (this.ConnectionState.Equals(RingDownState.Offline))
            {
                // Offline greys the text, blanks the device text, switches the volume icon to its
                // offline-screen variant and drops the priority and privacy icons.
                backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.BLACK];
                borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.GRAY];
                packet.TextColor = CloudHubSettings.Colors[CloudHubSettings.Color.DarkGrey];
                packet.InfoLeft.TextColor = CloudHubSettings.Colors[CloudHubSettings.Color.DarkGrey];
                device = string.Empty;
                volumeIcon[0] = this.Volume < 1 ? Icon.RdOffVolumeOfflineScreen : Icon.RdOnVolumeOfflineScreen;
                infoLeftIcon.Clear();
            }
            else if (this.ConnectionState.Equals(RingDownState.Idle))
            {
                // Idle shows the storage default ring-down device rather than the cached target.
                backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.DodgerBlue];
                borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.DarkBlue];

                device = AudioDeviceTargetExtensions.ToShortString(cloudHubService.Storage.DefaultDeviceLookUp[CallType.RingDown]);
            }
            else if (this.ConnectionState.Equals(RingDownState.URing))
            {
                // URing blinks magenta for priority buttons and orange otherwise. ApplyBlink's
                // result replaces the local packet, so the later assignments go onto the blinking
                // packet.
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

                device = AudioDeviceTargetExtensions.ToShortString(cloudHubService.Storage.DefaultDeviceLookUp[CallType.RingDown]);
            }
            else if (this.ConnectionState.Equals(RingDownState.IRing))
            {
                // IRing and GRing share the same turquoise colours and blink and keep the cached
                // device text.
                backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.BrightTurquoise];
                borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.FadeTurquoise];
                packet = packet.ApplyBlink(CloudHubSettings.Color.Turquoise, false);
            }
            else if (this.ConnectionState.Equals(RingDownState.GRing))
            {
                backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.BrightTurquoise];
                borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.FadeTurquoise];
                packet = packet.ApplyBlink(CloudHubSettings.Color.Turquoise, false);
            }
            else if (this.ConnectionState.Equals(RingDownState.IHold))
            {
                // IHold is solid green with no blink. Its device text is the cached target, which
                // Sync sets using the remember-on-hold rule.
                backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.GREEN];
                borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.FadeGreen];
            }
            else if (this.ConnectionState.Equals(RingDownState.UHold))
            {
                // UHold blinks red and shows the storage default ring-down device.
                backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.BrightRed];
                borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.FadeRed];
                packet = packet.ApplyBlink(CloudHubSettings.Color.RED, false);
                device = AudioDeviceTargetExtensions.ToShortString(cloudHubService.Storage.DefaultDeviceLookUp[CallType.RingDown]);
            }
            else if (this.ConnectionState.Equals(RingDownState.UBusy))
            {
                backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.YELLOW];
                borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.YELLOW];

                // UBusy blinks only when remote-active flashing is enabled in storage; otherwise
                // it stays solid yellow with a yellow border.
                if (cloudHubService.Storage.EnableRemoteActiveButtonFlashing)
                {
                    packet = packet.ApplyBlink(CloudHubSettings.Color.FadeYellow, false);
                }
                device = AudioDeviceTargetExtensions.ToShortString(cloudHubService.Storage.DefaultDeviceLookUp[CallType.RingDown]);
            }
            else if (this.ConnectionState.Equals(RingDownState.PRing))
            {
                // PRing matches UBusy except for its very faded yellow border.
                backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.YELLOW];
                borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.VeryFadeYellow];

                if (cloudHubService.Storage.EnableRemoteActiveButtonFlashing)
                {
                    packet = packet.ApplyBlink(CloudHubSettings.Color.FadeYellow, false);
                }
                device = AudioDeviceTargetExtensions.ToShortString(cloudHubService.Storage.DefaultDeviceLookUp[CallType.RingDown]);
            }
            else
            {
                // Any other state falls back to solid turquoise with the cached device text.
                backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.BrightTurquoise];
                borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.FadeTurquoise];
            }

            packet.BackgroundColor = backgroundColor;
            packet.BorderColor = borderColor;
            // InfoLeft text copies whatever TextColor holds after the state branches, so the
            // Offline dark grey carries over and other states keep the initial white unless
            // ApplyBlink changed it.
            packet.InfoLeft.TextColor = packet.TextColor;
            packet.InfoLeft.Opacity = 255;

            // Each string is encoded with its own maximum-length constant.
            packet.Label = this.ButtonLabel.GetBytes(Constants.BUTTON_LABEL_MAX_CHARS);
            packet.Detail = this.ButtonContent.GetBytes(Constants.BUTTON_DETAILS_MAX_CHARS);
            packet.InfoLeft.Info = device.GetBytes(Constants.BUTTON_LEFT_INFO_MAX_CHARS);
            packet.InfoRight.Info = infoRightInfo.GetBytes(Constants.BUTTON_RIGHT_INFO_MAX_CHARS);
            // The left icon field holds one byte and the right field holds two. Take(1) and
            // Take(2) below keep the loops inside those arrays, and unused slots stay zero.
            packet.InfoLeft.Icon = new byte[1];
            packet.InfoRight.Icon = new byte[2];

            List<Icon> volumeIcons = volumeIcon.Take(1).ToList();
            List<Icon> infoIcons = infoLeftIcon.Take(2).ToList();

            // The volume icon goes into the left slot and the priority and privacy icons into the
            // right slots, each enum value cast to a byte. For example, priority alone fills right
            // slot 0 and leaves slot 1 at 0.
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
        /// Ring-down buttons produce no sym button state, so callers get null.
        /// </summary>
        public override object ToSymButtonState(ICloudHubService cloudHubService)
        {
            return null;
        }

        /// <summary>
        /// Check for changes in properties that may affect hardware
        /// </summary>
        /// <param name="cloudHubService"></param>
        /// <returns>true if something changed that affects hardware</returns>
        public override bool Sync(ICloudHubService cloudHubService)
        {
            // Every check runs and sets badge instead of returning early, so one call copies all
            // changed fields.
            bool badge = false;

            // The state is copied first so that the IHold check below sees the new state in the
            // same call.
            if (!this.ConnectionState.AreEqual(this.Underlying.State))
            {
                this.ConnectionState = this.Underlying.State;
                badge = true;
            }

            if (this.ButtonLabel != this.Underlying.ButtonLabel)
            {
                this.ButtonLabel = this.Underlying.ButtonLabel;
                badge = true;
            }

            if (this.IsPriority != this.Underlying.Priority)
            {
                this.IsPriority = this.Underlying.Priority;
                badge = true;
            }

            if (this.IsPrivacy != this.Underlying.ShowPrivacyLock)
            {
                this.IsPrivacy = this.Underlying.ShowPrivacyLock;
                badge = true;
            }

            if (this.ButtonContent != this.Underlying.ButtonContentString)
            {
                this.ButtonContent = this.Underlying.ButtonContentString;
                badge = true;
            }

            // GetVolume is called again for the assignment, so the stored value comes from a
            // second read.
            if (this.Volume != this.Underlying.GetVolume())
            {
                this.Volume = this.Underlying.GetVolume();
                badge = true;
            }

            // In IHold, the device depends on the remember-on-hold flag. When the flag is set, the
            // cached target is kept, which never counts as a change; when it is clear, the storage
            // default ring-down device is used. Outside IHold, the view model's AudioDeviceType is
            // copied.
            if (this.ConnectionState.IsIHold)
            {
                AudioDeviceTarget newAudioDeviceTarget = this.Underlying.IsRememberDeviceOnHold ? this.AudioDeviceTarget : cloudHubService.Storage.DefaultDeviceLookUp[CallType.RingDown];

                if (newAudioDeviceTarget != this.AudioDeviceTarget)
                {
                    this.AudioDeviceTarget = newAudioDeviceTarget;
                    badge = true;
                }
            }
            else if (this.AudioDeviceTarget != this.Underlying.AudioDeviceType)
            {
                this.AudioDeviceTarget = this.Underlying.AudioDeviceType;
                badge = true;
            }

            return badge;
        }
    }
}
