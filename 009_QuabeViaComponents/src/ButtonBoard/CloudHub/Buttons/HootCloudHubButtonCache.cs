/*
 * Keeps a cached copy of a hoot view model's button fields and renders that cache two ways: as a
 * byte-oriented ButtonUsbPacket for a hub display and as a ButtonState object. Sync copies each
 * changed field from the underlying model and reports whether anything changed. It may also drop
 * the model from the storage's forced activities. Both render methods branch on the same cases
 * (Offline, Active, IBusy, UBusy, anything else) and read the cached fields, so they show what the
 * last Sync copied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using C9LocalController.Protocol;
using C9Media;
using MineTra.Contracts;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.DialPadState.CloudHub.Packet;
using C9StateMachine;
using QuabeVia.Components.ButtonBoard.Usb.FloatCache;
using QuabeVia.Components.DialBoard.Button;
using C9CallTypes.Hoot;

namespace QuabeVia.Components.ButtonBoard.CloudHub.Buttons
{
    public class HootCloudHubButtonCache : CloudHubButtonCacheItem<HootState, NonMultiCastHootViewModel>
    {
        public HootCloudHubButtonCache(NonMultiCastHootViewModel underlying)
            : base(underlying)
        {
        }

        /// <summary>
        /// buttonPageIndex is cast to byte, so values above 255 wrap (256 becomes 0). Colors, texts
        /// and icons are first set to defaults, then overridden per connection state.
        /// </summary>
        public override object ToCloudHubPacket(ICloudHubService cloudHubService, int buttonPageIndex)
        {
            var packet = new ButtonUsbPacket
            {
                Header = 0x01,
                PageNumber = 0x01,
                ButtonNumber = (byte)buttonPageIndex,
                TextColor = CloudHubSettings.Colors[CloudHubSettings.Color.WHITE],
                BlinkBackgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.Off],
                BlinkDutyCycle = 100,
                BlinkRateHz = 1
            };

            // Sets the high bit on top of 0x01, giving a header of 0x81.
            packet.Header |= 0x80;
            // InfoLeft starts with the same white text color as the button; only Offline overrides
            // both.
            packet.InfoLeft.TextColor = packet.TextColor;

            // The default info text is the cached device. Offline clears it, Active replaces it
            // with the storage's default hoot device, and other states keep it.
            string activeCallTreatmentText = AudioDeviceTarget.ToShortString();
            var icons = new List<CloudHubSettings.Icon>();
            // Stays empty in every branch and is written to InfoRight.Info.
            string infoLeftText = string.Empty;
            var infoRightIcons = new List<CloudHubSettings.Icon>();

            // A volume below 1 (for example 0) selects the mute icon. Either way infoRightIcons
            // holds exactly one entry, which Offline later swaps at index 0.
            if (Volume < 1)
            {
                infoRightIcons.Add(CloudHubSettings.Icon.Mute);
            }
            else
            {
                infoRightIcons.Add(CloudHubSettings.Icon.Volume);
            }

            if (IsTalker)
            {
                icons.Add(CloudHubSettings.Icon.Talker);
            }

            uint backgroundColor;
            uint borderColor;

            // Offline dims the button: dark gray text, gray border and the "Off" variants of the
            // volume and talker icons.
            if (ConnectionState.Equals(HootState.Offline))
            {
                backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.Off];
                borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.Gray];
                packet.TextColor = CloudHubSettings.Colors[CloudHubSettings.Color.DarkGray];
                packet.InfoLeft.TextColor = CloudHubSettings.Colors[CloudHubSettings.Color.DarkGray];
                activeCallTreatmentText = string.Empty;
                infoRightIcons[0] = Volume < 1 ? CloudHubSettings.Icon.MuteOff : CloudHubSettings.Icon.VolumeOff;

                // The talker icon is rebuilt rather than swapped, so icons still holds at most one
                // entry.
                icons.Clear();
                if (IsTalker)
                {
                    icons.Add(CloudHubSettings.Icon.TalkerOff);
                }
            }
            else if (ConnectionState.Equals(HootState.Active))
            {
                backgroundColor = borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.Green];
                activeCallTreatmentText = cloudHubService.Storage.DefaultDeviceLookUp[CallType.Hoot].ToShortString();
            }
            else if (ConnectionState.Equals(HootState.IBusy))
            {
                backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.Amber];
                borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.Gold];
                // The packet is replaced by what ApplyBlink returns, so the color and text
                // assignments below land on that packet. Only IBusy and UBusy blink.
                packet = packet.ApplyBlink(CloudHubSettings.Color.AmberSlow, false);
            }
            else if (ConnectionState.Equals(HootState.UBusy))
            {
                backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.RoyalBlue];
                borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.LightBlue];
                packet = packet.ApplyBlink(CloudHubSettings.Color.RoyalBlueSlow, false);
            }
            else
            {
                // Any other state uses the IBusy colors but without blinking.
                backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.Amber];
                borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.Gold];
            }

            packet.BackgroundColor = backgroundColor;
            packet.BorderColor = borderColor;
            packet.InfoLeft.Opacity = 0xFF;

            // Each text is encoded by GetBytes with its own width: 18, 25, 4 and 10.
            packet.Label = ButtonLabel.GetBytes(18, true);
            packet.Detail = ButtonContent.GetBytes(25, true);
            packet.InfoLeft.Info = activeCallTreatmentText.GetBytes(4, true);
            packet.InfoRight.Info = infoLeftText.GetBytes(10, true);

            // The icon arrays have room for 1 and 2 entries. Take(1) and Take(2) cap the lists to
            // those sizes so the loops stay in bounds.
            packet.InfoLeft.Icon = new byte[1];
            packet.InfoRight.Icon = new byte[2];

            var infoRightIconsCast = infoRightIcons.Take(1).ToList();
            var iconsCast = icons.Take(2).ToList();

            // infoRightIcons fill InfoLeft.Icon, and icons fill InfoRight.Icon.
            for (int i = 0; i < infoRightIconsCast.Count; i++)
            {
                packet.InfoLeft.Icon[i] = (byte)infoRightIconsCast[i];
            }

            for (int i = 0; i < iconsCast.Count; i++)
            {
                packet.InfoRight.Icon[i] = (byte)iconsCast[i];
            }

            return packet;
        }

        /// <summary>
        /// CallStartTime is the call start in milliseconds since the Unix epoch. For example,
        /// 1970-01-01 00:00:01 UTC gives 1000.
        /// </summary>
        public override object ToSymButtonState(ICloudHubService cloudHubService)
        {
            var button = new ButtonState
            {
                Type = ButtonType.SoftPhone,
                C9RefNumber = this.Underlying.C9RefNum,
                Label = ButtonLabel,
                IsMuted = this.Underlying.IsMuted,
                Volume = Volume,
                Device = cloudHubService.Storage.DefaultDeviceLookUp[CallType.Hoot].ToShortString(),
                CallStartTime = (this.Underlying.CallDurationStartTime.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds
            };

            // When ButtonContent is null, Detail keeps its default.
            if (ButtonContent != null)
            {
                button.Detail = ButtonContent;
            }

            // Offline reports Registered with no device. The final else reports CallRinging.
            if (ConnectionState.Equals(HootState.Offline))
            {
                button.ConnectionState = C9LocalController.Protocol.ConnectionState.Registered;
                button.Device = string.Empty;
            }
            else if (ConnectionState.Equals(HootState.Active))
            {
                button.ConnectionState = C9LocalController.Protocol.ConnectionState.CallConnected;
            }
            else if (ConnectionState.Equals(HootState.IBusy))
            {
                button.ConnectionState = C9LocalController.Protocol.ConnectionState.BusyExtensionIncoming;
            }
            else if (ConnectionState.Equals(HootState.UBusy))
            {
                button.ConnectionState = C9LocalController.Protocol.ConnectionState.BusyExtensionOutgoing;
            }
            else
            {
                button.ConnectionState = C9LocalController.Protocol.ConnectionState.CallRinging;
            }

            return button;
        }

        /// <summary>
        /// Returns true when any cached field differed from the model and was overwritten.
        /// </summary>
        public override bool Sync(ICloudHubService cloudHubService)
        {
            var isUpdated = false;

            // A state change marks the cache updated before the forced-activity check below, which
            // depends on that flag.
            if (!ConnectionState.AreEqual(Underlying.State))
            {
                ConnectionState = Underlying.State;
                isUpdated = true;
            }
            var overrideActivity = this.Underlying.AllowFloat;
            // Entered when the state just changed to something neither IsAllBusy nor IsIBusy, or
            // whenever the model disallows floating.
            if ((isUpdated && !(ConnectionState.IsAllBusy || ConnectionState.IsIBusy)) || !overrideActivity)
            {
                if (cloudHubService.Storage.ForcedActivities.Contains(this.Underlying))
                {
                    cloudHubService.Storage.ForcedActivities.Remove(this.Underlying);
                    // After the item is removed from ForcedActivities, the current mode is told to
                    // update it with false. This happens when floating is disallowed or the new
                    // state is not among activities.
                    if (!overrideActivity || !ConnectionState.IsInActivities())
                    {
                        cloudHubService.ModeFactory.CurrentMode.UpdateActivityItem(cloudHubService, this.Underlying, false);
                    }
                }
            }

            if (ButtonLabel != Underlying.ButtonLabel)
            {
                ButtonLabel = Underlying.ButtonLabel;
                isUpdated = true;
            }

            // A missing model or Button counts as not a talker.
            if (IsTalker != (this.Underlying?.Button?.IsTalker ?? false))
            {
                IsTalker = this.Underlying?.Button?.IsTalker ?? false;
                isUpdated = true;
            }

            if (ButtonContent != Underlying.ButtonContentString)
            {
                ButtonContent = Underlying.ButtonContentString;
                isUpdated = true;
            }

            // GetVolume is read once for the comparison and again for the stored value.
            if (Volume != Underlying.GetVolume())
            {
                Volume = Underlying.GetVolume();
                isUpdated = true;
            }

            if (AudioDeviceTarget != Underlying.AudioDeviceType)
            {
                AudioDeviceTarget = Underlying.AudioDeviceType;
                isUpdated = true;
            }

            // Callers get true when any of state, label, talker flag, content, volume or device
            // changed.
            return isUpdated;
        }
    }
}
