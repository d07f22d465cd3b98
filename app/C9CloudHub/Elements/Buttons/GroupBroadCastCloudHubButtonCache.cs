/*
 * Caches a group broadcast dial-pad item and renders it as a custom button. Sync copies the
 * push-to-talk flag, label, content and audio device from the item. ToCloudHubPacket picks idle or
 * in-use colours and the device text from the push-to-talk flag. Sync must run first for a change
 * to reach the packet.
 */
using C9CallTypes.Group.Contracts;
using C9CloudHub.Contracts;
using C9CloudHub.Contracts.Elements.Buttons;
using C9CloudHub.Contracts.Packets;
using C9CloudHub.Contracts.Services;
using MineTra.Contracts;
using System.Collections.Generic;
using System.Linq;
using static C9CloudHub.Contracts.CloudHubSettings;

namespace C9CloudHub.Elements.Buttons
{
    public class GroupBroadCastCloudHubButtonCache : CloudHubButtonCacheItem<bool, IGroupDialPadItem>
    {
        public GroupBroadCastCloudHubButtonCache(IGroupDialPadItem underlying) : base(underlying)
        {
        }

        public override object ToCloudHubPacket(ICloudHubService cloudHubService, int buttonPageIndex)
        {
            var packet = new ButtonUsbPacket
            {
                Header = ButtonUsbPacket.ButtonHeader | ButtonUsbPacket.HeaderIsCustomButton,
                PageNumber = 1,
                ButtonNumber = (byte) buttonPageIndex,
                TextColor = CloudHubSettings.Colors[CloudHubSettings.Color.WHITE],
                BlinkBackgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.BLACK],
                BlinkDutyCycle = 100,
                BlinkRateHz = 1
            };

            packet.InfoLeft.TextColor = packet.TextColor;

            string box;
            uint backgroundColor;
            uint borderColor;

            var leftIcons = new List<Icon>();

            // ConnectionState holds the push-to-talk flag. When it is off, the device text is the
            // default NonMulticastHoot device from storage, not the synced target. When it is on,
            // the text comes from the synced AudioDeviceTarget.
            if (!ConnectionState)
            {
                var audioDevice = cloudHubService.Storage.DefaultDeviceLookUp[CallType.NonMulticastHoot];
                backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.Idle_Background];
                borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.Idle_Border];
                box = audioDevice.ToShortString();
            }
            else
            {
                backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.InUse_Background];
                borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.InUse_Border];
                box = AudioDeviceTarget.ToShortString();
            }

            // The broadcast icon is the only left icon in both states.
            leftIcons.Add(Icon.AudiogroupBroadcast);

            packet.BackgroundColor = backgroundColor;
            packet.BorderColor = borderColor;
            packet.InfoLeft.Opacity = 255;
            packet.Label = ButtonLabel.GetBytes(Constants.BUTTON_LABEL_MAX_CHARS, true);
            packet.Detail = ButtonContent.GetBytes(Constants.BUTTON_DETAILS_MAX_CHARS, true);
            packet.InfoLeft.Info = box.GetBytes(Constants.BUTTON_LEFT_INFO_MAX_CHARS, true);
            // The right info is always empty text, and the two right icon bytes stay zero because
            // no right icons are written.
            packet.InfoRight.Info = string.Empty.GetBytes(Constants.BUTTON_RIGHT_INFO_MAX_CHARS, true);
            packet.InfoLeft.Icon = new byte[1];
            packet.InfoRight.Icon = new byte[2];

            var leftTaken = leftIcons.Take(1).ToList();

            for (var i = 0; i < leftTaken.Count; i++)
            {
                packet.InfoLeft.Icon[i] = (byte) leftTaken[i];
            }

            return packet;
        }

        public override object ToSymButtonState(ICloudHubService cloudHubService)
        {
            return null;
        }

        /// <summary>
        /// Returns true when any of the four copied values differs from the item, so a label change
        /// alone is enough to resend the button.
        /// </summary>
        public override bool Sync(ICloudHubService cloudHubService)
        {
            var isChanged = false;

            if (ConnectionState != Underlying.PushToTalk)
            {
                ConnectionState = Underlying.PushToTalk;
                isChanged = true;
            }

            if (ButtonLabel != Underlying.ButtonLabel)
            {
                ButtonLabel = Underlying.ButtonLabel;
                isChanged = true;
            }

            if (ButtonContent != Underlying.ButtonContentString)
            {
                ButtonContent = Underlying.ButtonContentString;
                isChanged = true;
            }

            if (AudioDeviceTarget != Underlying.AudioDeviceType)
            {
                AudioDeviceTarget = Underlying.AudioDeviceType;
                isChanged = true;
            }

            return isChanged;
        }
    }
}
