/*
 * Turns the state of a TV audio view model into a button packet for the CloudHub board. Sync
 * copies connection state, audio target, label, detail text and volume from the model, and returns
 * true when any of them changed. ToCloudHubPacket builds the packet from those cached values and
 * the service's default TV audio device, so it shows the model as of the last Sync. No branch
 * applies a blink; only the offline, idle and remaining states differ in colors and icons.
 */
using MineTra.Contracts;
using C9StateMachine;
using QuabeVia.Components.ButtonBoard.Usb.FloatCache;
using QuabeVia.Components.DialBoard.Button;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.DialPadState.CloudHub.Packet;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuabeVia.Components.ButtonBoard.CloudHub.Buttons
{
    public class TvAudioCloudHubButtonCache : CloudHubButtonCacheItem<TvAudioState, TvAudioViewModel>
    {
        public TvAudioCloudHubButtonCache(TvAudioViewModel underlying) : base(underlying)
        {
        }

        public override object ToCloudHubPacket(ICloudHubService cloudHubService, int buttonPageIndex)
        {
            var packet = new ButtonUsbPacket()
            {
                Header = 0x01,
                PageNumber = 0x01, // 1 - 4
                ButtonNumber = (byte)buttonPageIndex, // 1 - 9
                TextColor = CloudHubSettings.Colors[CloudHubSettings.Color.WHITE],
                BlinkBackgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.BLACK],
                BlinkDutyCycle = 100,
                BlinkRateHz = 1,
            };

            #region EMPTY

            // Setting this bit makes the header 0x81, the same value the intercom speed-dial
            // packet starts with.
            packet.Header |= 0x80;

            #endregion

            // Copied before the state branches, so the offline branch must set its own grey on
            // both the packet and the left info.
            packet.InfoLeft.TextColor = packet.TextColor;

            uint backgroundColor, borderColor;

            // The cached target is shown only while the state is IsUBusy. Any other state names
            // the default TV audio device, and offline blanks it below.
            var audioDevice = (ConnectionState.IsUBusy ? AudioDeviceTarget : cloudHubService.Storage.DefaultDeviceLookUp[CallType.TvAudio]).ToShortString();
            var icons = new List<CloudHubSettings.Icon>();
            var font = string.Empty;

            var vicons = new List<CloudHubSettings.Icon>();

            // A volume of 0 gives the muted alternate speaker, while 1 or more gives the normal
            // one.
            if (Volume < 1)
                vicons.Add(CloudHubSettings.Icon.SPK_OFF_ALT_ALT);
            else
                vicons.Add(CloudHubSettings.Icon.SPK_ALT);

            if (ConnectionState.Equals(TvAudioState.Offline))
            {
                backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.BLACK];
                borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.OFFLINE];

                packet.TextColor = CloudHubSettings.Colors[CloudHubSettings.Color.NA];
                packet.InfoLeft.TextColor = CloudHubSettings.Colors[CloudHubSettings.Color.NA];

                audioDevice = string.Empty;
                // Offline switches to the PH speaker icons, still chosen by whether volume is
                // below 1, and clears the device text.
                vicons[0] = Volume < 1 ? CloudHubSettings.Icon.PH_SPKE : CloudHubSettings.Icon.PH_SPK;
                icons.Clear();
            }
            else if (ConnectionState.Equals(TvAudioState.Idle))
            {
                backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.HOTCOM_IDLE_BACKGROUND];
                borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.HOTCOM_IDLE_BORDER];
            }
            else
            {
                backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.HOTCOM_ACTIVE_BACKGROUND];
                borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.HOTCOM_ACTIVE_BORDER];
            }

            packet.BackgroundColor = backgroundColor;
            packet.BorderColor = borderColor;
            packet.InfoLeft.Opacity = 0xFF;

            packet.Label = ButtonLabel.GetBytes(18, true);
            packet.Detail = ButtonContent.GetBytes(25, true);
            packet.InfoLeft.Info = audioDevice.GetBytes(4, true);
            packet.InfoRight.Info = font.GetBytes(10, true);

            packet.InfoLeft.Icon = new byte[1];
            packet.InfoRight.Icon = new byte[2];

            var start = vicons.Take(1).ToList();
            var vstart = icons.Take(2).ToList();

            // Only the first speaker icon fits the single left icon byte.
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

        public override bool Sync(ICloudHubService cloudHubService)
        {
            var change = false;

            // All five cached values come straight from the model. Change turns true if any one
            // differs, and ToCloudHubPacket relies on these copies being current.
            if (!ConnectionState.AreEqual(Underlying.State))
            {
                ConnectionState = Underlying.State;
                change = true;
            }
            if (AudioDeviceTarget != Underlying.AudioDeviceType)
            {
                AudioDeviceTarget = Underlying.AudioDeviceType;
                change = true;
            }
            if (ButtonLabel != Underlying.ButtonLabel)
            {
                ButtonLabel = Underlying.ButtonLabel;
                change = true;
            }
            if (ButtonContent != Underlying.ButtonContentString)
            {
                ButtonContent = Underlying.ButtonContentString;
                change = true;
            }

            if (Volume != Underlying.GetVolume())
            {
                Volume = Underlying.GetVolume();
                change = true;
            }


            return change;
        }

        public override object ToSymButtonState(ICloudHubService cloudHubService)
        {
            // No sym button state is produced; callers get null.
            return null;
        }
    }
}
