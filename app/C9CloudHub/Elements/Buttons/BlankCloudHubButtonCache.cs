/*
 * Stands for an empty button slot on the CloudHub through one shared instance backed by
 * BlankDialPadItem. The normal packet is the library's blank button renumbered to the slot's
 * index. A separate method builds a full "Float" packet instead. Sync always reports no change and
 * there is no symbolic state, so a blank button is never redrawn because of a sync.
 */
using C9CallTypes.Pbx.Contracts.Services.PbxServices.Models;
using C9CloudHub.Contracts;
using static C9CloudHub.Contracts.CloudHubSettings;
using C9CloudHub.Contracts.Packets;
using C9CloudHub.Contracts.Services;
using DrameNix.Common.DialPadState;

namespace C9CloudHub.Elements.Buttons
{
    public class BlankCloudHubButtonCache : CloudHubButtonCacheItem<CallUiStates, BlankDialPadItem>
    {
        private const string Label = "";
        private const string Float = "Float";

        /// <summary>
        /// The constructor is private, so this property is the only instance.
        /// </summary>
        public static BlankCloudHubButtonCache Instance { get; } = new BlankCloudHubButtonCache(BlankDialPadItem.Instance as BlankDialPadItem);

        private BlankCloudHubButtonCache(BlankDialPadItem underlying) : base(underlying)
        {
        }

        public override object ToCloudHubPacket(ICloudHubService cloudHubService, int buttonPageIndex)
        {
            var buttonPacket = ButtonSimpleUsbPacket.BlankButton();
            buttonPacket.ButtonNumber = (byte)buttonPageIndex;

            return buttonPacket;
        }

        /// <summary>
        /// Not an override, so callers must ask for this variant explicitly. It draws a black
        /// button with a red border and grey text, an empty label and the detail text "Float".
        /// </summary>
        public object ToFloatCloudHubPacket(ICloudHubService cloudHubService, int buttonPageIndex)
        {
            const byte HEADER = 1;
            const byte PAGE_NUMBER = 1;

            var button = new ButtonUsbPacket
            {
                Header = HEADER,
                PageNumber = PAGE_NUMBER,
                ButtonNumber = (byte)buttonPageIndex,
                TextColor = CloudHubSettings.Colors[CloudHubSettings.Color.GRAY],
                BlinkBackgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.BLACK],
                BlinkDutyCycle = 100,
                BlinkRateHz = 1
            };

            button.Header |= UsbPacketBytes.CommitBit;
            button.InfoLeft.TextColor = button.TextColor;

            var backGroundColour = CloudHubSettings.Colors[CloudHubSettings.Color.BLACK];
            var borderColour = CloudHubSettings.Colors[CloudHubSettings.Color.RED];

            button.BackgroundColor = backGroundColour;

            button.BorderColor = borderColour;

            button.InfoLeft.Opacity = 255;

            // Label is an empty constant, so the label bytes carry no text.
            button.Label = Label.GetBytes(Constants.BUTTON_LABEL_MAX_CHARS, true);
            button.Detail = Float.GetBytes(Constants.BUTTON_DETAILS_MAX_CHARS, true);
            button.InfoLeft.Info = string.Empty.GetBytes(Constants.BUTTON_LEFT_INFO_MAX_CHARS, true);
            button.InfoRight.Info = string.Empty.GetBytes(Constants.BUTTON_RIGHT_INFO_MAX_CHARS, true);

            // These arrays match the icon slot sizes used for other buttons. Nothing is written
            // into them, so every icon byte is zero.
            button.InfoLeft.Icon = new byte[1];
            button.InfoRight.Icon = new byte[2];

            return button;
        }

        public override bool Sync(ICloudHubService cloudHubService)
        {
            return false;
        }

        public override object ToSymButtonState(ICloudHubService cloudHubService)
        {
            return null;
        }
    }
}
