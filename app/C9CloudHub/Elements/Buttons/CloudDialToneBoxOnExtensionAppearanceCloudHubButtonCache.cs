/*
 * Builds the display packets for one dial-pad button that shows a CloudDialTone extension
 * appearance in box-on mode. Sync copies the wrapped item's connection state, label, content,
 * priority, privacy flag, audio device target and volume into cached fields and reports whether
 * any of them changed. ToCloudHubPacket and ToVolumeCloudHubPacket draw only on those cached
 * fields and on the service's storage settings. So the packets show the item as it was at the last
 * Sync; the only live read is the null check on the wrapped item.
 */
using System;
using System.Linq;
using C9CloudHub.Contracts;
using C9CloudHub.Contracts.Packets;
using C9CloudHub.Contracts.Services;
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Contracts.CallWellDialPad;
using MineTra.Contracts;
using C9StateMachine;
using QuabeVia.Components.ButtonBoard.Usb.FloatCache;
using static C9CloudHub.Contracts.CloudHubSettings;

namespace C9CloudHub.Elements.Buttons
{
    /// <summary>
    /// Cache item typed on CdtState over an ICdtBoxOnDialPadItem. The cached fields it compares and
    /// renders (ConnectionState, Volume, IsPriority and so on) are inherited rather than declared
    /// here.
    /// </summary>
    public class CloudDialToneBoxOnExtensionAppearanceCloudHubButtonCache: CloudHubButtonCacheItem<CdtState, ICdtBoxOnDialPadItem>
    {
        public CloudDialToneBoxOnExtensionAppearanceCloudHubButtonCache(ICdtBoxOnDialPadItem underlying)
            :base(underlying)
        {
        }

        public override object ToCloudHubPacket(ICloudHubService cloudHubService, int buttonPageIndex)
        {
            // The wrapped item is read here only for the null test in the first state branch; all
            // other output comes from cached fields.
            var underlying = Underlying.Underlying;

            // Starts with white text, a white blink colour and a full duty cycle at 1 Hz. Some
            // state branches below replace the packet through ApplyBlink.
            ButtonUsbPacket buttonPacket = new ButtonUsbPacket
            {
                Header = 0x01,
                PageNumber = 0x01,
                ButtonNumber = (byte)buttonPageIndex,
                TextColor = CloudHubSettings.Colors[Color.TextWhite],
                BlinkBackgroundColor = CloudHubSettings.Colors[Color.WHITE],
                BlinkDutyCycle = 100,
                BlinkRateHz = 1
            };

            // Sets the commit bit on top of the base header value.
            buttonPacket.Header |= UsbPacketBytes.CommitBit;

            buttonPacket.InfoLeft.TextColor = buttonPacket.TextColor;

            uint backgroundColor,
                borderColor;

            // While active, the left info shows the storage's default device for the CloudDialTone
            // call type. Otherwise it shows the cached AudioDeviceTarget. The unregistered and
            // offline branches blank it out again.
            string leftInfo = ConnectionState.IsActive
                ? cloudHubService.Storage.DefaultDeviceLookUp[CallType.CloudDialTone].ToShortString()
                : AudioDeviceTarget.ToShortString();

            System.Collections.Generic.List<Icon> rightIcons = new System.Collections.Generic.List<Icon>();
            string rightInfo = "BOX-ON";

            System.Collections.Generic.List<Icon> leftIcons = new System.Collections.Generic.List<Icon>();

            // Exactly one left icon is always added here. That is why the later branches can
            // overwrite leftIcons[0] without a bounds check.
            if (Volume < 1)
                leftIcons.Add(Icon.Mute);
            else
                leftIcons.Add(Icon.Speaker);

            if (IsPrivacy)
                rightIcons.Add(Icon.PrivacyLock);

            // The priority icon appears only while the state is Active or UBusy. In any other
            // state the flag has no icon, though it still picks the colours in the U-states.
            if (IsPriority)
            {
                if (ConnectionState.IsActive || ConnectionState.IsUBusy)
                    rightIcons.Add(Icon.Priority);
            }

            // Branches are tested in order and the first match wins. This check comes first, so an
            // unregistered service or a missing wrapped item overrides every connection state. It
            // gives black text on white with no left info, right info or right icons, and swaps in
            // the default or disabled speaker icon.
            if (!cloudHubService.Storage.IsCdtRegistered || underlying == null)
            {
                backgroundColor = CloudHubSettings.Colors[Color.WHITE];
                borderColor = CloudHubSettings.Colors[Color.Empty];
                buttonPacket.TextColor = CloudHubSettings.Colors[Color.BLACK];
                buttonPacket.InfoLeft.TextColor = CloudHubSettings.Colors[Color.BLACK];
                leftInfo = string.Empty;

                leftIcons[0] = Volume < 1 ? Icon.SpeakerDisabled : Icon.SpeakerDefault;
                rightIcons.Clear();

                rightInfo = string.Empty;
            }
            else if (ConnectionState.IsIdle)
            {
                // Idle and Active share the gray look and keep the icons and info built above.
                backgroundColor = CloudHubSettings.Colors[Color.GRAY];
                borderColor = CloudHubSettings.Colors[Color.DarkGray];
            }
            else if (ConnectionState.IsActive)
            {
                backgroundColor = CloudHubSettings.Colors[Color.GRAY];
                borderColor = CloudHubSettings.Colors[Color.DarkGray];
            }
            else if (ConnectionState.IsOffline)
            {
                // Offline looks the same as the unregistered case, except that leftInfo keeps the
                // device text chosen earlier.
                backgroundColor = CloudHubSettings.Colors[Color.WHITE];
                borderColor = CloudHubSettings.Colors[Color.Empty];
                buttonPacket.TextColor = CloudHubSettings.Colors[Color.BLACK];
                buttonPacket.InfoLeft.TextColor = CloudHubSettings.Colors[Color.BLACK];

                leftIcons[0] = Volume < 1 ? Icon.SpeakerDisabled : Icon.SpeakerDefault;
                rightIcons.Clear();

                rightInfo = string.Empty;
            }
            else if (ConnectionState.IsAllBusy)
            {
                backgroundColor = CloudHubSettings.Colors[Color.RED];
                borderColor = CloudHubSettings.Colors[Color.DarkRed];
            }
            else if (ConnectionState.IsIBusy)
            {
                backgroundColor = CloudHubSettings.Colors[Color.RED];
                borderColor = CloudHubSettings.Colors[Color.DarkRed];
                // ApplyBlink's return value replaces buttonPacket, so fields set on the old
                // reference before this point carry over only as far as ApplyBlink keeps them.
                buttonPacket = buttonPacket.ApplyBlink(Color.BlinkingRed, false);
            }
            else if (ConnectionState.IsUBusy)
            {
                // Priority turns the U-busy look orange instead of yellow, with the matching blink
                // colour.
                backgroundColor = IsPriority ? CloudHubSettings.Colors[Color.DarkOrange] : CloudHubSettings.Colors[Color.LightYellow];
                borderColor = IsPriority ? CloudHubSettings.Colors[Color.ORANGE] : CloudHubSettings.Colors[Color.YELLOW];
                buttonPacket = buttonPacket.ApplyBlink(IsPriority ? Color.BlinkingOrange : Color.BlinkingYellow, false);
            }
            else if (ConnectionState.IsPreRing)
            {
                backgroundColor = CloudHubSettings.Colors[Color.RED];
                borderColor = CloudHubSettings.Colors[Color.DarkRed];
                buttonPacket = buttonPacket.ApplyBlink(Color.BlinkingRed, false);
            }
            else if (ConnectionState.IsPeerInitiated || ConnectionState.IsPeerPreRing || ConnectionState.IsPeerRing)
            {
                backgroundColor = CloudHubSettings.Colors[Color.BLUE];
                borderColor = CloudHubSettings.Colors[Color.DarkBlue];

                // The blue peer states blink only when the storage flag allows it; otherwise they
                // stay solid blue.
                if (cloudHubService.Storage.EnableRemoteActiveButtonFlashing)
                    buttonPacket = buttonPacket.ApplyBlink(Color.BlinkingBlue, false);
            }
            else if (ConnectionState.IsIRing)
            {
                backgroundColor = CloudHubSettings.Colors[Color.RED];
                borderColor = CloudHubSettings.Colors[Color.DarkRed];
                buttonPacket = buttonPacket.ApplyBlink(Color.BlinkingRed, false);
            }
            else if (ConnectionState.IsURing)
            {
                backgroundColor = IsPriority ? CloudHubSettings.Colors[Color.DarkOrange] : CloudHubSettings.Colors[Color.LightYellow];
                borderColor = IsPriority ? CloudHubSettings.Colors[Color.ORANGE] : CloudHubSettings.Colors[Color.YELLOW];
                buttonPacket = buttonPacket.ApplyBlink(IsPriority ? Color.BlinkingOrange : Color.BlinkingYellow, false);
            }
            else
            {
                // Any state that matches none of the flags above falls back to the idle gray look.
                backgroundColor = CloudHubSettings.Colors[Color.GRAY];
                borderColor = CloudHubSettings.Colors[Color.DarkGray];
            }

            buttonPacket.BackgroundColor = backgroundColor;
            buttonPacket.BorderColor = borderColor;
            buttonPacket.Label = ButtonLabel.GetBytes(Constants.BUTTON_LABEL_MAX_CHARS, true);
            buttonPacket.Detail = ButtonContent.GetBytes(Constants.BUTTON_DETAILS_MAX_CHARS, true);
            buttonPacket.InfoLeft.Info = leftInfo.GetBytes(Constants.BUTTON_LEFT_INFO_MAX_CHARS, true);
            // The right info is always encoded with false as the last GetBytes argument, while the
            // other texts pass true.
            buttonPacket.InfoRight.Info = rightInfo.GetBytes(Constants.BUTTON_RIGHT_INFO_MAX_CHARS, false);
            buttonPacket.InfoLeft.Opacity = 0xFF;
            // The icon arrays hold one left slot and two right slots. Unfilled slots keep the zero
            // default.
            buttonPacket.InfoLeft.Icon = new byte[0x1];
            buttonPacket.InfoRight.Icon = new byte[0x2];

            // Take trims the lists to the slot counts. For example, privacy plus priority yields
            // two right icons, and both fit.
            var leftIconMax = leftIcons.Take(1).ToList();
            var rightIconMax = rightIcons.Take(2).ToList();

            for (int x = 0; x < leftIconMax.Count; x++)
                buttonPacket.InfoLeft.Icon[x] = (byte)leftIconMax[x];

            for (int x = 0; x < rightIconMax.Count; x++)
                buttonPacket.InfoRight.Icon[x] = (byte)rightIconMax[x];

            return buttonPacket;
        }

        public override object ToSymButtonState(ICloudHubService cloudHubService)
        {
            return null;
        }

        public override bool Sync(ICloudHubService cloudHubService)
        {
            // With no wrapped item, Sync leaves every cached field as it is and reports no change.
            if (Underlying.Underlying == null)
                return false;

            bool isDirty = false;
            var underlying = Underlying.Underlying;
            // Privacy and content are read before any comparison; the other values are read inside
            // their own checks.
            bool updateIsPrivacy = underlying.ShowPrivacyLock;
            string buttonContent = Underlying.ButtonContentString;

            // State equality goes through AreEqual rather than reference or Equals comparison.
            if (!ConnectionState.AreEqual(underlying.State))
            {
                ConnectionState = underlying.State;
                isDirty = true;
            }

            string buttonLabel = Underlying.ButtonLabel;

            if (ButtonLabel != buttonLabel)
            {
                ButtonLabel = buttonLabel;
                isDirty = true;
            }

            if (IsPriority != underlying.ExtensionViewModel.Priority)
            {
                IsPriority = underlying.ExtensionViewModel.Priority;
                isDirty = true;
            }

            if (IsPrivacy != updateIsPrivacy)
            {
                IsPrivacy = updateIsPrivacy;
                isDirty = true;
            }

            if (ButtonContent != buttonContent)
            {
                ButtonContent = buttonContent;
                isDirty = true;
            }

            // The audio device target cached here is what ToCloudHubPacket shows as left info
            // whenever the state is not active.
            if (AudioDeviceTarget != Underlying.Underlying.AudioDeviceType)
            {
                AudioDeviceTarget = Underlying.Underlying.AudioDeviceType;
                isDirty = true;
            }

            // GetVolume is called twice, once to compare and once to store.
            if (Volume != underlying.GetVolume())
            {
                Volume = underlying.GetVolume();
                isDirty = true;
            }

            // True if at least one cached field changed. A caller can use this to decide whether
            // to rebuild the packets.
            return isDirty;
        }

        public override object ToVolumeCloudHubPacket(ICloudHubService cloudHubService, int rowIndex)
        {
            // The volume row uses its own header base and row index, but the same page number and
            // commit-bit convention as the button packet.
            VolumeUsbPacket volumeUsbPacket = new VolumeUsbPacket
            {
                Header = 0x06,
                PageNumber = 0x01,
                Row = (byte)rowIndex,
                TextColor = CloudHubSettings.Colors[Color.TextWhite],
            };

            volumeUsbPacket.Header |= UsbPacketBytes.CommitBit;
            volumeUsbPacket.Label = ButtonLabel.GetBytes(Constants.VOLUME_LABEL_MAX_CHARS, true);
            volumeUsbPacket.Info = ButtonContent.GetBytes(Constants.VOLUME_INFO_MAX_CHARS, true);

            // Type is 1 when the storage setting for right-column volume buttons is on, otherwise
            // 0.
            volumeUsbPacket.Type = cloudHubService.Storage.IsAdjustVolumeRightColumnButtons ? (byte)1 : (byte)0;
            // The cached Volume is cast straight to a byte for the level field.
            volumeUsbPacket.VolumeLevel = (byte)Volume;

            // Here states are matched with Equals against specific CdtState values, not with the
            // Is flags used above. Only Offline, Active, IBusy and UBusy get their own colours;
            // Idle, ring and peer states all end up red.
            if (ConnectionState.Equals(CdtState.Offline))
            {
                volumeUsbPacket.BackgroundColor = CloudHubSettings.Colors[Color.WHITE];
                volumeUsbPacket.TextColor = CloudHubSettings.Colors[Color.BLACK];
            }
            else if (ConnectionState.Equals(CdtState.Active))
            {
                volumeUsbPacket.BackgroundColor = CloudHubSettings.Colors[Color.GRAY];
            }
            else if (ConnectionState.Equals(CdtState.IBusy))
            {
                volumeUsbPacket.BackgroundColor = CloudHubSettings.Colors[Color.RED];
            }
            else if (ConnectionState.Equals(CdtState.UBusy))
            {
                volumeUsbPacket.BackgroundColor = CloudHubSettings.Colors[Color.LightYellow];
            }
            else
            {
                volumeUsbPacket.BackgroundColor = CloudHubSettings.Colors[Color.RED];
            }

            // The left icon code depends only on whether Volume is above zero. The right icon code
            // never changes.
            volumeUsbPacket.LeftIcon = Volume > 0 ? (byte)0x31 : (byte)0x29;
            volumeUsbPacket.RightIcon = (byte)0x2A;

            return volumeUsbPacket;
        }
    }
}
