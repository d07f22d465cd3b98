using System.Collections.Generic;
using System.Linq;
using MineTra.Contracts;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.DialPadState.CloudHub.Packet;
using DrameNix.Common.Models;

namespace QuabeVia.Components.ButtonBoard.CloudHub.Buttons
{
    /// <summary>
    /// Represents a cached button of the CloudHub that holds a reference to an <see cref="IMulticastClient"/>.
    /// </summary>
    public class AudioBroadCastCloudHubButtonCache : CloudHubButtonCacheItem<bool, IMulticastClient>
    {
        /// <summary>
        /// Gets or sets a boolean value indicating whether the client is subscribed to the multicast group.
        /// </summary>
        public bool Subscribed { get; set; }
        /// <summary>
        /// Gets or sets a boolean value indicating whether the subscription has failed.
        /// </summary>
        public bool FailedSubscription { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="AudioBroadCastCloudHubButtonCache"/> class.
        /// </summary>
        /// <param name="underlying">The underlying <see cref="IMulticastClient"/> object to be cached.</param>
        public AudioBroadCastCloudHubButtonCache(IMulticastClient underlying) : base(underlying)
        {
        }

        /// <summary>
        /// Converts the cached button to a CloudHub packet.
        /// </summary>
        /// <param name="cloudHubService">The CloudHub service.</param>
        /// <param name="buttonPageIndex">The button page index.</param>
        /// <returns>The CloudHub packet representing the cached button.</returns>
        public override object ToCloudHubPacket(ICloudHubService cloudHubService, int buttonPageIndex)
        {
            // Header starts at 1 and gets bit 7 set below, so the byte sent is 129; the blink
            // fields here are only defaults.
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

            packet.InfoLeft.TextColor = packet.TextColor;

            uint backgroundColor, borderColor;
            // When not subscribed, the left info shows the default device for internal calls
            // instead of this button's own target.
            var infoLeft = Subscribed ? AudioDeviceTarget.ToShortString() : cloudHubService.Storage.DefaultDeviceLookUp[CallType.Internal].ToShortString();
            var icons = new List<CloudHubSettings.Icon>();
            var infoRight = string.Empty;

            CloudHubSettings.Icon leftIcon;
            // Volume zero picks a muted icon; any other value, including negatives, picks the
            // high-volume icon.
            if (Volume == 0)
            {
                leftIcon = FailedSubscription ? CloudHubSettings.Icon.MutedOffBroadcastFailed : CloudHubSettings.Icon.MutedOffBroadcast;
            }
            else
            {
                leftIcon = FailedSubscription ? CloudHubSettings.Icon.HighVolumeBroadcastFailed : CloudHubSettings.Icon.HighVolumeBroadcast;
            }

            var leftIcons = new List<CloudHubSettings.Icon>();
            leftIcons.Add(leftIcon);
            // A failed subscription takes priority over the subscribed flag: the button is greyed
            // with a red border and no left text, even if Subscribed is still true.
            if (FailedSubscription)
            {
                backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.Black];
                borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.Red];
                packet.TextColor = CloudHubSettings.Colors[CloudHubSettings.Color.Gray];
                packet.InfoLeft.TextColor = CloudHubSettings.Colors[CloudHubSettings.Color.Gray];
                infoLeft = string.Empty;
                // The icons list is never filled in this class, so this clear leaves the right
                // icon slots zero either way.
                icons.Clear();
            }
            else if (!Subscribed)
            {/*idle*/
                backgroundColor = borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.Silver4];
            }
            else
            {
                /*subscribed*/
                backgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.IBusyRed];
                borderColor = CloudHubSettings.Colors[CloudHubSettings.Color.IBusyYellow];
            }

            packet.BackgroundColor = backgroundColor;
            packet.BorderColor = borderColor;
            packet.InfoLeft.Opacity = 255;
            packet.Label = CloudHubByteCopyExtension.GetBytes(ButtonLabel, 18);
            packet.Detail = CloudHubByteCopyExtension.GetBytes(ButtonContent, 25);
            // Left info holds 4 bytes, so device short strings longer than that are cut by the
            // copy helper.
            packet.InfoLeft.Info = CloudHubByteCopyExtension.GetBytes(infoLeft, 4);
            packet.InfoRight.Info = CloudHubByteCopyExtension.GetBytes(infoRight, 10);
            // Slots default to zero; the loops below overwrite only as many as there are icons, at
            // most one on the left and two on the right.
            packet.InfoLeft.Icon = new byte[1] { 0 };
            packet.InfoRight.Icon = new byte[2] { 0, 0 };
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
        /// <param name="cloudHubService">The CloudHub service.</param>
        /// <returns>The symbol button state representing the cached button.</returns>
        public override object ToSymButtonState(ICloudHubService cloudHubService)
        {
            // This button has no symbol-board form, so callers get null.
            return null;
        }

        /// <summary>
        /// Synchronizes the cached button with the underlying <see cref="IMulticastClient"/> object.
        /// </summary>
        /// <param name="cloudHubService">The CloudHub service.</param>
        /// <returns>True if synchronization was successful; otherwise, false.</returns>
        public override bool Sync(ICloudHubService cloudHubService)
        {
            // Each field is compared with the live client and copied only when it differs, so a
            // true result means the display packet should be rebuilt.
            var isChanged = false;
            if (Subscribed != Underlying.Subscribed)
            {
                Subscribed = Underlying.Subscribed;
                isChanged = true;
            }

            if (AudioDeviceTarget != Underlying.AudioDeviceType)
            {
                AudioDeviceTarget = Underlying.AudioDeviceType;
                isChanged = true;
            }

            if (FailedSubscription != Underlying.FailedSubscription)
            {
                FailedSubscription = Underlying.FailedSubscription;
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

            if (Volume != Underlying.Volume)
            {
                Volume = Underlying.Volume;
                isChanged = true;
            }

            return isChanged;
        }
    }
}
