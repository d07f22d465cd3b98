/*
 * Turns the state of a SIP intercom speed-dial model into a button packet for the CloudHub board.
 * Sync copies the link, the requesting flag, label, detail text, volume, connection state and
 * audio target into this cache and reports whether anything changed. Those values come from the
 * model, and also from its linked view model when one exists. ToCloudHubPacket reads only those
 * cached values plus the service's registration flag and default devices, so the packet reflects
 * the model as of the last Sync. The registration check comes first and overrides every link and
 * call state.
 */
using MineTra.Contracts;
using C9StateMachine;
using QuabeVia.Components.ButtonBoard.Usb.FloatCache;
using QuabeVia.Components.DialBoard.Button;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.DialPadState.CloudHub.Packet;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using C9CallTypes.Intercom;

namespace QuabeVia.Components.ButtonBoard.CloudHub.Buttons
{
    public class SipIntercomSpeedDialCloudHubButtonCache : CloudHubButtonCacheItem<IntercomState, SipDynamicIntercomSpeedDialModel>
    {
        /// <summary>
        /// Snapshot of Underlying.Linked taken by Sync. Null selects the unknown or requesting
        /// look, and makes Sync take the audio target from the default lookup.
        /// </summary>
        private SipDynamicIntercomViewModel _linked;
        /// <summary>
        /// Snapshot of Underlying.IsRequesting from the last Sync; it only affects the packet while
        /// _linked is null.
        /// </summary>
        private bool _isRequesting;

        public SipIntercomSpeedDialCloudHubButtonCache(SipDynamicIntercomSpeedDialModel underlying) : base(underlying)
        {
        }

        public override object ToCloudHubPacket(ICloudHubService cloudHubService, int buttonPageIndex)
        {
            // These are defaults. The branches below may overwrite the text color or replace the
            // packet through ApplyBlink. A page index above 255 wraps when cast, for example 257
            // becomes 1.
            var packet = new ButtonUsbPacket()
            {
                Header = 0x81,
                PageNumber = 0x01, // 1 - 4
                ButtonNumber = (byte)buttonPageIndex, // 1 - 9
                TextColor = CloudHubSettings.Colors[CloudHubSettings.Color.WHITE],
                BlinkBackgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.BLACK],
                BlinkDutyCycle = 100,
                BlinkRateHz = 1,
            };

            uint backgroundColor, borderColor;

            var audioDevice = AudioDeviceTarget.ToShortString();
            var icons = new List<CloudHubSettings.Icon>();
            var font = string.Empty;

            var vicons = new List<CloudHubSettings.Icon>();

            // The muted speaker icon needs both a volume below 1 and a link, checked on Underlying
            // rather than the cached _linked; with no link the plain speaker shows even at volume
            // 0.
            if (Volume < 1 && Underlying.Linked != null)
                vicons.Add(CloudHubSettings.Icon.SPK_OFF_ALT);
            else
                vicons.Add(CloudHubSettings.Icon.SPK);

            // An unregistered intercom wins over every other state: grey text, offline border, no
            // device text and the offline speaker in the single left icon slot.
            if (!cloudHubService.Storage.IsSipDynamicIntercomRegistered)
            {
                backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.BLACK];
                borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.OFFLINE];

                packet.TextColor = CloudHubSettings.Colors[CloudHubSettings.Color.NA];
                packet.InfoLeft.TextColor = CloudHubSettings.Colors[CloudHubSettings.Color.NA];

                audioDevice = string.Empty;
                font = string.Empty;
                vicons[0] = CloudHubSettings.Icon.SPK_OFFLINE;
                icons.Clear();
            }
            else if (_linked == null)
            {
                // No linked model yet: a pending request blinks with the requesting colors,
                // otherwise the unknown colors show with the default intercom device.
                if (_isRequesting)
                {
                    backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.INTERCOM_SPEED_DIAL_REQUESTING_BACKGROUND];
                    borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.INTERCOM_SPEED_DIAL_REQUESTING_BORDER];
                    packet = packet.ApplyBlink(CloudHubSettings.Color.INTERCOM_SPEED_DIAL_REQUESTING_BLINK);
                }
                else
                {

                    backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.INTERCOM_SPEED_DIAL_UNKNOWN_BACKGROUND];
                    borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.INTERCOM_SPEED_DIAL_UNKNOWN_BORDER];

                    // should always be the same as default
                    audioDevice = cloudHubService.Storage.DefaultDeviceLookUp[CallType.Intercom].ToShortString();
                }
            }
            else if (ConnectionState.IsOffline || ConnectionState.IsIdle || ConnectionState.IsIRing)
            {
                backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.INTERCOM_SPEED_DIAL_REQUESTING_BACKGROUND];
                borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.INTERCOM_SPEED_DIAL_REQUESTING_BORDER];

                packet = packet.ApplyBlink(CloudHubSettings.Color.INTERCOM_SPEED_DIAL_REQUESTING_BLINK);
            }
            else if (ConnectionState.IsURing)
            {
                backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.INTERCOM_SPEED_DIAL_CALLING_BACKGROUND];
                borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.INTERCOM_SPEED_DIAL_CALLING_BORDER];

                packet = packet.ApplyBlink(CloudHubSettings.Color.INTERCOM_SPEED_DIAL_CALLING_BLINK);

                audioDevice = cloudHubService.Storage.DefaultDeviceLookUp[CallType.Intercom].ToShortString();
            }
            else if (ConnectionState.IsAllBusy)
            {
                backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.INTERCOM_SPEED_DIAL_REQUESTING_BACKGROUND];
                borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.INTERCOM_SPEED_DIAL_REQUESTING_BORDER];
            }
            else
            {
                // Any other connection state throws, so a new state needs its own branch here.
                throw new InvalidDataException("Invalid state");
            }

            packet.BackgroundColor = backgroundColor;
            packet.BorderColor = borderColor;
            // Copied after branching so the left info text takes whatever text color the chosen
            // branch left on the packet.
            packet.InfoLeft.TextColor = packet.TextColor;
            packet.InfoLeft.Opacity = 0xFF;

            // Text fields are encoded to the fixed widths passed to GetBytes: 18, 25, 4 and 10.
            packet.Label = ButtonLabel.GetBytes(18, true);
            packet.Detail = ButtonContent.GetBytes(25, true);
            packet.InfoLeft.Info = audioDevice.GetBytes(4, true);
            packet.InfoRight.Info = font.GetBytes(10, true);

            packet.InfoLeft.Icon = new byte[1];
            packet.InfoRight.Icon = new byte[2];

            // Take keeps each list within its icon array: one byte on the left, two on the right.
            var start = vicons.Take(1).ToList();
            var vstart = icons.Take(2).ToList();

            for (var i = 0; i < start.Count; i++)
            {
                packet.InfoLeft.Icon[i] = (byte)start[i];
            }

            for (var i = 0; i < vstart.Count; i++)
            {
                packet.InfoRight.Icon[i] = (byte)vstart[i];
            }

            return packet;
        }

        public override object ToSymButtonState(ICloudHubService cloudHubService)
        {
            // No sym button state is produced for this button; callers get null.
            return null;
        }

        public override bool Sync(ICloudHubService cloudHubService)
        {
            // Each value below is copied only when it differs, so true means at least one cached
            // value moved.
            var change = false;

            if (_linked != Underlying.Linked)
            {
                _linked = Underlying.Linked;
                change = true;
            }

            if (_isRequesting != Underlying.IsRequesting)
            {
                _isRequesting = Underlying.IsRequesting;
                change = true;
            }

            // Without a link, the label comes from the model, the detail text is cleared and the
            // target follows the default intercom device. ConnectionState and Volume keep their
            // last values.
            if (_linked == null)
            {
                if (ButtonLabel != Underlying.ButtonLabel)
                {
                    ButtonLabel = Underlying.ButtonLabel;
                    change = true;
                }
                if (!string.IsNullOrEmpty(ButtonContent))
                {
                    ButtonContent = string.Empty;
                    change = true;
                }
                if (AudioDeviceTarget != cloudHubService.Storage.DefaultDeviceLookUp[CallType.Intercom])
                {
                    AudioDeviceTarget = cloudHubService.Storage.DefaultDeviceLookUp[CallType.Intercom];
                    change = true;
                }
            }
            else
            {
                // With a link, the call state, detail text and volume come from the linked view
                // model, while the label and audio target still come from the speed-dial model.
                if (!ConnectionState.AreEqual(_linked.State))
                {
                    ConnectionState = _linked.State;
                    change = true;
                }
                if (ButtonLabel != Underlying.ButtonLabel)
                {
                    ButtonLabel = Underlying.ButtonLabel;
                    change = true;
                }
                if (ButtonContent != _linked.ButtonContentString)
                {
                    ButtonContent = _linked.ButtonContentString;
                    change = true;
                }

                if (Volume != _linked.GetVolume())
                {
                    Volume = _linked.GetVolume();
                    change = true;
                }

                if (AudioDeviceTarget != Underlying.AudioDeviceType)
                {
                    AudioDeviceTarget = Underlying.AudioDeviceType;
                    change = true;
                }
            }

            return change;
        }
    }
}
