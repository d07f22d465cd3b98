/*
 * Keeps a cached copy of an audio broadcast button's state and turns it into a CloudHub button
 * packet. Sync copies each watched value from the underlying multicast client into the cache and
 * reports whether anything changed. ToCloudHubPacket then builds the packet from those cached
 * values: the colour scheme, the left info text and the speaker icon each follow the subscription
 * and volume state. No symbolic button state is produced.
 */
using C9CallTypes.AudioBroadcast.Contracts;
using C9CloudHub.Contracts;
using static C9CloudHub.Contracts.CloudHubSettings;
using C9CloudHub.Contracts.Packets;
using C9CloudHub.Contracts.Services;
using MineTra.Contracts;
using DrameNix.Common.Models;
using System.Collections.Generic;
using System.Linq;

namespace C9CloudHub.Elements.Buttons
{
    public class AudioBroadCastCloudHubButtonCache : CloudHubButtonCacheItem<bool, IMulticastClient>
    {
        public bool Subscribed { get; set; }

        public bool FailedSubscription { get; set; }

        public AudioBroadCastCloudHubButtonCache(IMulticastClient underlying)
            : base(underlying)
        {
        }

        /// <summary>
        /// Builds a full ButtonUsbPacket from the cached state. Call it after Sync so that the
        /// cached values match the client.
        /// </summary>
        public override object ToCloudHubPacket(ICloudHubService cloudHubService, int buttonPageIndex)
        {
            const byte HEADER = 1;
            const byte PAGE_NUMBER = 1;

            var button = new ButtonUsbPacket
            {
                Header = HEADER,
                PageNumber = PAGE_NUMBER,
                ButtonNumber = (byte)buttonPageIndex,
                TextColor = CloudHubSettings.Colors[CloudHubSettings.Color.WHITE],
                BlinkBackgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.BLACK],
                BlinkDutyCycle = 100,
                BlinkRateHz = 1
            };

            // The commit bit is ORed onto the base header value of 1, not assigned, so the header
            // keeps both bits.
            button.Header |= UsbPacketBytes.CommitBit;
            button.InfoLeft.TextColor = button.TextColor;

            uint backGroundColour;
            uint borderColour;
            // When subscribed, the left info shows the cached AudioDeviceTarget. Otherwise it
            // reads the client's AudioDeviceType directly, so it can differ from the cache until
            // the next Sync.
            var infoLeft = Subscribed
                ? AudioDeviceTarget.ToShortString()
                : Underlying.AudioDeviceType.ToShortString();

            var list = new List<Icon>();
            var infoRight = string.Empty;

            // Volume picks mute or unmute, and FailedSubscription picks the failed variant. For
            // example, Volume 0 with FailedSubscription true gives Intercom_Subscribe_Mute_Failed,
            // and volume 5 with no failure gives Intercom_Subscribe_Unmute.
            var icon = Volume == 0
                ? FailedSubscription ? Icon.Intercom_Subscribe_Mute_Failed : Icon.Intercom_Subscribe_Mute
                : FailedSubscription ? Icon.Intercom_Subscribe_Unmute_Failed : Icon.Intercom_Subscribe_Unmute;

            var speakerIcons = new List<Icon> { icon };

            // A failure takes precedence over the subscription state. A failed button is black
            // with a red border and grey text, and its left info is blank. An unsubscribed button
            // is green with a green border. A subscribed button is light blue with a dark blue
            // border.
            if (FailedSubscription)
            {
                backGroundColour = CloudHubSettings.Colors[CloudHubSettings.Color.BLACK];
                borderColour = CloudHubSettings.Colors[CloudHubSettings.Color.RED];

                button.TextColor = CloudHubSettings.Colors[CloudHubSettings.Color.GRAY];
                button.InfoLeft.TextColor = CloudHubSettings.Colors[CloudHubSettings.Color.GRAY];
                infoLeft = string.Empty;
                list.Clear();
            }
            else if (!Subscribed)
            {
                backGroundColour = borderColour = CloudHubSettings.Colors[CloudHubSettings.Color.GREEN];
            }
            else
            {
                backGroundColour = CloudHubSettings.Colors[CloudHubSettings.Color.LIGHT_BLUE];
                borderColour = CloudHubSettings.Colors[CloudHubSettings.Color.DARK_BLUE];
            }

            button.BackgroundColor = backGroundColour;
            button.BorderColor = borderColour;
            button.InfoLeft.Opacity = 255;

            button.Label = ButtonLabel.GetBytes(Constants.BUTTON_LABEL_MAX_CHARS, true);
            button.Detail = ButtonContent.GetBytes(Constants.BUTTON_DETAILS_MAX_CHARS, true);
            button.InfoLeft.Info = infoLeft.GetBytes(Constants.BUTTON_LEFT_INFO_MAX_CHARS, true);
            button.InfoRight.Info = infoRight.GetBytes(Constants.BUTTON_RIGHT_INFO_MAX_CHARS, true);

            // The icon slots hold one byte on the left and two on the right. The Take(1) and
            // Take(2) calls below keep the copy loops inside those bounds, and any slot left
            // unfilled stays zero.
            button.InfoLeft.Icon = new byte[1];
            button.InfoRight.Icon = new byte[2];

            var speakerIconsToSend = speakerIcons.Take(1).ToList();
            var listToSend = list.Take(2).ToList();

            for (var i = 0; i < speakerIconsToSend.Count; i++)
            {
                button.InfoLeft.Icon[i] = (byte)speakerIconsToSend[i];
            }

            for (var i = 0; i < listToSend.Count; i++)
            {
                button.InfoRight.Icon[i] = (byte)listToSend[i];
            }

            return button;
        }

        public override object ToSymButtonState(ICloudHubService cloudHubService)
        {
            return null;
        }

        /// <summary>
        /// Compares all six cached values with the client and copies any that differ. It returns
        /// true if at least one changed. Every check runs, with no early exit, so the cache is
        /// fully refreshed in a single call.
        /// </summary>
        public override bool Sync(ICloudHubService cloudHubService)
        {
            var returnValue = false;

            if (Subscribed != Underlying.Subscribed)
            {
                Subscribed = Underlying.Subscribed;
                returnValue = true;
            }

            if (AudioDeviceTarget != Underlying.AudioDeviceType)
            {
                AudioDeviceTarget = Underlying.AudioDeviceType;
                returnValue = true;
            }

            if (FailedSubscription != Underlying.FailedSubscription)
            {
                FailedSubscription = Underlying.FailedSubscription;
                returnValue = true;
            }

            if (ButtonLabel != Underlying.ButtonLabel)
            {
                ButtonLabel = Underlying.ButtonLabel;
                returnValue = true;
            }

            if (ButtonContent != Underlying.ButtonContentString)
            {
                ButtonContent = Underlying.ButtonContentString;
                returnValue = true;
            }

            if (Volume != Underlying.Volume)
            {
                Volume = Underlying.Volume;
                returnValue = true;
            }

            return returnValue;
        }
    }
}
