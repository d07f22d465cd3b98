/*
 * Caches the display state of a cloud dial tone box-on extension appearance and turns it into
 * packets for a CloudHub button board. Sync copies connection state, label, priority, privacy,
 * content, audio device and volume from the underlying item into the inherited cached fields, and
 * reports whether any of them changed; it may also drop the item from the storage's forced
 * activities. ToCloudHubPacket and ToVolumeCloudHubPacket read only those cached fields plus
 * service storage, so they show the latest values only after Sync has run. ToSymButtonState
 * returns null.
 */
using System.Collections.Generic;
using System.Linq;
using MineTra.Contracts;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.DialPadState.CloudHub.Packet;
using C9StateMachine;
using QuabeVia.Components.ButtonBoard.Usb.FloatCache;
using QuabeVia.Components.Cdt;
using QuabeVia.Components.DialBoard.Button;

namespace QuabeVia.Components.ButtonBoard.CloudHub.Buttons
{
    /// <summary>
    /// Represents a cached button of the Cloud Hub that holds a reference to a CDT (Cloud Dial Tone) Box-On Extension Appearance.
    /// </summary>
    public class CloudDialToneBoxOnExtensionAppearanceCloudHubButtonCache : CloudHubButtonCacheItem<CdtState, ICdtBoxOnDialPadItem>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CloudDialToneBoxOnExtensionAppearanceCloudHubButtonCache"/> class.
        /// </summary>
        /// <param name="underlying">The underlying <see cref="ICdtBoxOnDialPadItem"/> instance.</param>
        public CloudDialToneBoxOnExtensionAppearanceCloudHubButtonCache(ICdtBoxOnDialPadItem underlying) : base(underlying)
        {
        }

        /// <summary>
        /// Converts the cached button to a Cloud Hub packet.
        /// </summary>
        /// <param name="cloudHubService">The Cloud Hub service.</param>
        /// <param name="buttonPageIndex">The index of the button page.</param>
        /// <returns>The Cloud Hub packet.</returns>
        public override object ToCloudHubPacket(ICloudHubService cloudHubService, int buttonPageIndex)
        {
            // The inner extension model may be null; it is read only by the offline check further
            // down, which then renders the button as offline whatever the cached state.
            var extension = Underlying.Underlying;

            var packet = new ButtonUsbPacket
            {
                Header = 1,
                PageNumber = 1,
                ButtonNumber = (byte)buttonPageIndex,
                TextColor = CloudHubSettings.Colors[CloudHubSettings.Color.WHITE],
                BlinkBackgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.Black],
                BlinkDutyCycle = 100,
                BlinkRateHz = 1,
            };

            // See api doc for more.
            // Bit 7 : "1" to Enable Blinking or "0" to Disable.Bit 6: (Must be set to "0")
            // Bits 5-4 : Blinkrate[2Hz to 0.5Hz]
            // Bits 3-0 : Blink Duty Cycle[10 % - 90 %]
            // Example of use :
            // 1100 1111 - Blinkrate = 0.5Hz, BlinkDuty = 90 %
            // 1101 0001 - Blinkrate= 2Hz, BlinkDuty= 10 %
            packet.Header |= 128;//Enable blinking

            // Black is kept in a local because both offline branches use it as the background.
            var buttonBackgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.Black];

            packet.InfoLeft.TextColor = packet.TextColor;

            uint backgroundColor, borderColor;
            // While active, the left info shows the storage's default device for local calls; in
            // every other state it shows the cached audio device target.
            var infoLeft = ConnectionState.IsActive ? cloudHubService.Storage.DefaultDeviceLookUp[CallType.Local].ToShortString() : AudioDeviceTarget.ToShortString();
            var icons = new List<CloudHubSettings.Icon>();
            // Shown on the right side of the button unless an offline branch clears it.
            var infoRight = "BOX-ON";

            // Always receives exactly one entry, so the offline branches can overwrite
            // leftIcons[0] without checking its length. For example, Volume 0 picks LowVolume and
            // Volume 1 picks HighVolume.
            var leftIcons = new List<CloudHubSettings.Icon>();
            if (Volume < 1)
            {
                leftIcons.Add(CloudHubSettings.Icon.LowVolume);
            }
            else
            {
                leftIcons.Add(CloudHubSettings.Icon.HighVolume);
            }

            // The privacy lock is added before the priority icon, so when both apply it takes the
            // first of the two right-side icon slots.
            if (IsPrivacy)
            {
                icons.Add(CloudHubSettings.Icon.PrivacyLock);
            }

            if (IsPriority)
            {
                // The priority icon appears only while the connection is active or UBusy, even if
                // the extension is marked as priority.
                if (ConnectionState.IsActive || ConnectionState.IsUBusy)
                {
                    icons.Add(CloudHubSettings.Icon.Priority);
                }
            }

            // Registration and the presence of the extension are checked before any connection
            // state, so either one being missing overrides every state branch below. This branch
            // also blanks the left info text, while the IsOffline branch keeps the device text.
            if (!cloudHubService.Storage.IsCdtRegistered || extension == null)
            {/*offline*/
                backgroundColor = buttonBackgroundColor;
                borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.Red];
                packet.TextColor = CloudHubSettings.Colors[CloudHubSettings.Color.Gray];
                packet.InfoLeft.TextColor = CloudHubSettings.Colors[CloudHubSettings.Color.Gray];
                infoLeft = string.Empty;
                // In offline rendering the volume icon is swapped for a mic icon chosen by the
                // same Volume < 1 test.
                leftIcons[0] = Volume < 1 ? CloudHubSettings.Icon.MicOff : CloudHubSettings.Icon.MicOn;
                icons.Clear();
                infoRight = string.Empty;
            }
            else if (ConnectionState.IsIdle)
            {
                /*idle*/
                backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.Silver4];
                // Idle and active states use the same silver background and border colours.
                borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.Silver5];
            }
            else if (ConnectionState.IsActive)
            {
                /*active*/
                backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.Silver4];
                borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.Silver5];
            }
            else if (ConnectionState.IsOffline)
            {/*red*/
                backgroundColor = buttonBackgroundColor;
                borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.Red];
                packet.TextColor = CloudHubSettings.Colors[CloudHubSettings.Color.Gray];
                packet.InfoLeft.TextColor = CloudHubSettings.Colors[CloudHubSettings.Color.Gray];
                leftIcons[0] = Volume < 1 ? CloudHubSettings.Icon.MicOff : CloudHubSettings.Icon.MicOn;
                icons.Clear();
                infoRight = string.Empty;
            }
            else if (ConnectionState.IsAllBusy)
            {
                /*ibusy*/
                backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.IBusyRed];
                borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.IBusyYellow];
            }
            else if (ConnectionState.IsIBusy)
            {
                /*ibusy*/
                backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.IBusyRed];
                borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.IBusyYellow];
                // ApplyBlink returns a packet, which is stored back into packet so the later field
                // assignments go onto that returned packet.
                packet = packet.ApplyBlink(CloudHubSettings.Color.IBusyRedLightRed);
            }
            else if (ConnectionState.IsUBusy)
            {
                // A priority extension in UBusy blinks orange and a non-priority one blinks
                // yellow; the URing branch below uses the same choice.
                if (IsPriority)
                {
                    backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.UBusyOrange];
                    borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.UBusyOrange2];
                    packet = packet.ApplyBlink(CloudHubSettings.Color.UBusyOrangeOrangeLight);
                }
                else
                {
                    backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.UBusyYellow];
                    borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.UBusyYellow2];
                    packet = packet.ApplyBlink(CloudHubSettings.Color.UBusyYellowGoldenYellow);
                }
            }
            else if (ConnectionState.IsPreRing)
            {
                backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.IBusyRed];
                borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.IBusyYellow];
                packet = packet.ApplyBlink(CloudHubSettings.Color.IBusyRedLightRed);
            }
            else if (ConnectionState.IsPeerInitiated || ConnectionState.IsPeerPreRing || ConnectionState.IsPeerRing)
            {
                backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.RingSKYBLUE];
                borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.RingDODGERBLUE];
                // Peer ring states always get the blue colours but blink only when the storage
                // setting for remote active button flashing is on.
                if (cloudHubService.Storage.EnableRemoteActiveButtonFlashing)
                {
                    packet = packet.ApplyBlink(CloudHubSettings.Color.RingLightSkyBlue);
                }
            }
            else if (ConnectionState.IsIRing)
            {
                backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.IBusyRed];
                borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.IBusyYellow];
                packet = packet.ApplyBlink(CloudHubSettings.Color.IBusyRedLightRed);
            }
            else if (ConnectionState.IsURing)
            {
                if (IsPriority)
                {
                    backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.UBusyOrange];
                    borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.UBusyOrange2];
                    packet = packet.ApplyBlink(CloudHubSettings.Color.UBusyOrangeOrangeLight);
                }
                else
                {
                    backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.UBusyYellow];
                    borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.UBusyYellow2];
                    packet = packet.ApplyBlink(CloudHubSettings.Color.UBusyYellowGoldenYellow);
                }
            }
            else
            {/*reset*/
                // Fallback for any state that none of the branches above matches.
                backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.Silver4];
                borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.Silver5];
            }

            packet.BackgroundColor = backgroundColor;
            packet.BorderColor = borderColor;
            // Text fields are written at fixed byte widths: 18 for the label, 25 for the detail, 4
            // for the left info and 10 for the right info.
            packet.Label = CloudHubByteCopyExtension.GetBytes(ButtonLabel, 18);
            packet.Detail = CloudHubByteCopyExtension.GetBytes(ButtonContent, 25);
            packet.InfoLeft.Info = CloudHubByteCopyExtension.GetBytes(infoLeft, 4);
            packet.InfoRight.Info = CloudHubByteCopyExtension.GetBytes(infoRight, 10, false);
            packet.InfoLeft.Opacity = 255;
            // Icon arrays are reset to zeros first, so any slot that gets no icon is sent as 0.
            packet.InfoLeft.Icon = new byte[1] { 0 };
            packet.InfoRight.Icon = new byte[2] { 0, 0 };
            // Take caps the icons at the slot counts, one on the left and two on the right. For
            // example, with privacy and priority both shown the right side gets PrivacyLock then
            // Priority, and after an offline branch clears the list both right slots stay 0.
            var buttonLeftIcons = leftIcons.Take(1).ToList();
            var buttonRightIcons = icons.Take(2).ToList();
            for (var i = 0; i < buttonLeftIcons.Count; i++)
            {
                packet.InfoLeft.Icon[i] = (byte)buttonLeftIcons[i];
            }

            for (var i = 0; i < buttonRightIcons.Count; i++)
            {
                packet.InfoRight.Icon[i] = (byte)buttonRightIcons[i];
            }

            return packet;
        }

        /// <summary>
        /// Converts the cached button to a symbol button state.
        /// </summary>
        /// <returns>The symbol button state.</returns>
        public override object ToSymButtonState(ICloudHubService cloudHubService)
        {
            return null;
        }

        /// <summary>
        /// Synchronizes the cached button with the underlying <see cref="ICdtBoxOnDialPadItem"/>.
        /// </summary>
        /// <returns>True if the synchronization resulted in changes; otherwise, false.</returns>
        public override bool Sync(ICloudHubService cloudHubService)
        {
            // With no inner model, Sync reports no change and keeps the previous cached values, so
            // ToCloudHubPacket keeps using them.
            if (Underlying.Underlying == null)
            {
                return false;
            }

            var isChanged = false;
            var icdtExtensionAppearanceModel = Underlying.Underlying;
            var isPrivacyLock = icdtExtensionAppearanceModel.ShowPrivacyLock;
            var buttonContent = Underlying.ButtonContentString;

            // Only the connection state has been compared at this point, so the forced-activity
            // handling below reacts to a state change and ignores label or volume changes.
            if (!ConnectionState.AreEqual(icdtExtensionAppearanceModel.State))
            {
                ConnectionState = icdtExtensionAppearanceModel.State;
                isChanged = true;
            }

            var allowFloat = Underlying.AllowFloat;

            // Runs when the state changed to anything other than all-busy or IBusy, or on every
            // sync while floating is not allowed.
            if ((isChanged && !ConnectionState.IsAllBusy && !ConnectionState.IsIBusy) || !allowFloat)
            {
                // Nothing happens unless the item is already in the forced activities list; once
                // removed, later syncs skip this block.
                if (cloudHubService.Storage.ForcedActivities.Contains(Underlying))
                {
                    cloudHubService.Storage.ForcedActivities.Remove(Underlying);
                    // The current mode is told to update the item with false when floating is not
                    // allowed, or when the new state no longer counts as an activity. For example,
                    // with floating allowed and a change to a state outside activities, the update
                    // call is made; with a state still inside activities, the item is only removed
                    // from the list.
                    if (!allowFloat || !StateDisplayModeExtensions.IsInActivities(ConnectionState))
                    {
                        cloudHubService.ModeFactory.CurrentMode.UpdateActivityItem(cloudHubService, Underlying, false);
                    }
                }
            }

            // The remaining fields only set isChanged and do not take part in the forced-activity
            // decision above.
            var buttonLabel = Underlying.ButtonLabel;
            if (ButtonLabel != buttonLabel)
            {
                ButtonLabel = buttonLabel;
                isChanged = true;
            }

            if (IsPriority != icdtExtensionAppearanceModel.ExtensionViewModel.Priority)
            {
                IsPriority = icdtExtensionAppearanceModel.ExtensionViewModel.Priority;
                isChanged = true;
            }

            if (IsPrivacy != isPrivacyLock)
            {
                IsPrivacy = isPrivacyLock;
                isChanged = true;
            }

            if (ButtonContent != buttonContent)
            {
                ButtonContent = buttonContent;
                isChanged = true;
            }

            if (AudioDeviceTarget != Underlying.Underlying.AudioDeviceType)
            {
                AudioDeviceTarget = Underlying.Underlying.AudioDeviceType;
                isChanged = true;
            }

            // The volume is read from the model twice, once to compare and once to store.
            if (Volume != icdtExtensionAppearanceModel.GetVolume())
            {
                Volume = icdtExtensionAppearanceModel.GetVolume();
                isChanged = true;
            }

            return isChanged;
        }

        /// <summary>
        /// Converts the cached button to a cloud hub packet for volume adjustment.
        /// </summary>
        /// <param name="cloudHubService">The cloud hub service instance.</param>
        /// <param name="rowIndex">The row index.</param>
        /// <returns>The cloud hub packet for volume adjustment.</returns>
        public override object ToVolumeCloudHubPacket(ICloudHubService cloudHubService, int rowIndex)
        {
            // The volume packet uses header 6, and setting bit 7 makes the header 134.
            var packet = new VolumeUsbPacket
            {
                Header = 6,
                PageNumber = 1,
                Row = (byte)rowIndex,
                TextColor = CloudHubSettings.Colors[CloudHubSettings.Color.WHITE]
            };
            packet.Header |= 128;
            // The volume row allows a 36-byte label, twice the button label width, and a 25-byte
            // info field.
            packet.Label = CloudHubByteCopyExtension.GetBytes(ButtonLabel, 36);
            packet.Info = CloudHubByteCopyExtension.GetBytes(ButtonContent, 25);
            // Type is 1 when storage says the right column buttons adjust volume, otherwise 0.
            packet.Type = (byte)(cloudHubService.Storage.IsAdjustVolumeRightColumnButtons ? 1 : 0);
            packet.VolumeLevel = (byte)Volume;
            // This method compares against specific CdtState values with Equals instead of the Is*
            // properties used for buttons. Any state other than the four listed, idle included,
            // falls to the IBusyRed background.
            if (ConnectionState.Equals(CdtState.Offline))
            {/*offline*/
                packet.BackgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.Black];
                packet.TextColor = CloudHubSettings.Colors[CloudHubSettings.Color.Gray];
            }
            else if (ConnectionState.Equals(CdtState.Active))
            {
                /*active*/
                packet.BackgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.Silver4];
            }
            else if (ConnectionState.Equals(CdtState.IBusy))
            {/*ibusy*/
                packet.BackgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.IBusyRed];
            }
            else if (ConnectionState.Equals(CdtState.UBusy))
            {/*ubusy*/
                packet.BackgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.UBusyYellow];
            }
            else
            {
                packet.BackgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.IBusyRed];
            }

            // Volume above 0 shows VolumeOn, and 0 or lower shows VolumeOff. The right icon is
            // always the plain volume icon.
            packet.LeftIcon = (byte)(Volume > 0 ? CloudHubSettings.Icon.VolumeOn : CloudHubSettings.Icon.VolumeOff);
            packet.RightIcon = (byte)CloudHubSettings.Icon.Volume;
            return packet;
        }
    }
}
