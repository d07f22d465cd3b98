/*
 * Renders a button for a request awaiting approval: a fixed red button with the label, an
 * "AWAITING APPROVAL" detail and an icon for the call type. Sync never reports a change, so
 * nothing is cached, and the packet is built from the underlying button on every call.
 * ToSymButtonState maps Phone, SMS and External requests to protocol button types and returns null
 * for every other type.
 */
namespace QuabeVia.Components.ButtonBoard.CloudHub.Buttons
{
    using DrameNix.Common.DialPadState.CallConnections;
    using DrameNix.Common.DialPadState.CloudHub;
    using static DrameNix.Common.DialPadState.CloudHub.CloudHubSettings;
    using DrameNix.Common.DialPadState.CloudHub.Packet;
    using DrameNix.Common.Pbx.Models;
    using QuabeVia.Components.DialBoard.Button;
    using System.Collections.Generic;
    using System.Linq;

    public class PendingCloudHubButtonCache : CloudHubButtonCacheItem<CallUiStates, PendingButton>
    {
        /// <summary>
        /// Shared detail text for both the packet and the sym button state.
        /// </summary>
        private const string Pending = "AWAITING APPROVAL";

        public PendingCloudHubButtonCache(PendingButton underlying)
            : base(underlying)
        {
        }

        public override object? ToCloudHubPacket(ICloudHubService? cloudHubService, int buttonPageIndex)
        {
            // TextColors, Border and label needed in all cases, so set up the uninitialized packet at the beginning of the method
            ButtonUsbPacket packet = new ButtonUsbPacket()
            {
                Header = HeaderSection.ButtonInfoNoPager,
                PageNumber = 1,
                ButtonNumber = (byte)buttonPageIndex,
                TextColor = Colors[Color.Metallic_Orange2],
                BackgroundColor = Colors[Color.Red],
                BorderColor = Colors[Color.Red],
                BlinkDutyCycle = 100,
                BlinkRateHz = 1,
            };

            packet.Header |= HeaderSection.OverrideButtonBackground;

            packet.InfoLeft.TextColor = packet.TextColor;
            packet.InfoLeft.Opacity = 255;
            packet.Label = this.Underlying.ButtonLabel.GetBytes(18, true);
            packet.Detail = Pending.GetBytes(25, true);
            
            // Both info texts are empty, so no device or extension text is shown.
            packet.InfoLeft.Info = string.Empty.GetBytes(4, true);
            packet.InfoRight.Info = string.Empty.GetBytes(10, true);
            packet.InfoLeft.Icon = new byte[1];
            packet.InfoRight.Icon = new byte[2];
            // The one call-type icon is written into the single left icon slot; both right icon
            // slots keep the byte value 0.
            var infoRightIcons = new List<Icon> { PendingButtonExtension.CallTypeIcon(this.Underlying.CallType) };
            var infoRightBytes = infoRightIcons.Take(1).ToList();

            for (int i = 0; i < infoRightBytes.Count; i++)
            {
                packet.InfoLeft.Icon[i] = (byte)infoRightBytes[i];
            }

            return packet;
        }

        /// <summary>
        /// This cache tracks no fields, so Sync never reports a change.
        /// </summary>
        public override bool Sync(ICloudHubService? cloudHubService)
        {
            return false;
        }

        public override object? ToSymButtonState(ICloudHubService? cloudHubService)
        {
            C9LocalController.Protocol.ButtonType type;

            // Only three call types map to a protocol button type; others, such as Pager or
            // OnlineMeeting, return null.
            if (this.Underlying.CallType == MineTra.Contracts.CallType.Phone)
            {
                type = C9LocalController.Protocol.ButtonType.OneVoice;
            }
            else if (this.Underlying.CallType == MineTra.Contracts.CallType.SMS)
            {
                type = C9LocalController.Protocol.ButtonType.C9Message;
            }
            else if (this.Underlying.CallType == MineTra.Contracts.CallType.External)
            {
                type = C9LocalController.Protocol.ButtonType.External;
            }
            else
            {
                return null;
            }

            // The button is always reported as not in a call, unmuted and with no device; Volume
            // is the cache's own value, which this class's Sync never changes.
            return new C9LocalController.Protocol.ButtonState()
            {
                Type = type,
                C9RefNumber = this.Underlying.C9RefNum,
                Label = this.Underlying.ButtonLabel,
                Detail = Pending,
                IsMuted = false,
                Volume = this.Volume,
                ConnectionState = C9LocalController.Protocol.ConnectionState.NotInCall,
                Device = string.Empty
            };
        }
    }
}
