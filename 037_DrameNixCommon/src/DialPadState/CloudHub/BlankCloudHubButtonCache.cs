/*
 * Supplies the CloudHub button cache entry for an empty dial pad slot as one shared instance.
 * ToCloudHubPacket sends a blank button, and ToFloatCloudHubPacket builds a full button packet in
 * the offline colors whose detail reads Float. Sync reports nothing to send, so a blank slot never
 * pushes updates by itself.
 */
using DrameNix.Common.DialPadState.CloudHub.Packet;
using DrameNix.Common.Pbx.Models;

namespace DrameNix.Common.DialPadState.CloudHub
{
    public class BlankCloudHubButtonCache : CloudHubButtonCacheItem<CallUiStates, BlankDialPadItem>
    {
        public static BlankCloudHubButtonCache Instance { get; }

        const string Label = "";
        const string Float = "Float";

        /// <summary>
        /// The static constructor builds the single Instance before first use, and the private
        /// constructor stops any other instance from being made.
        /// </summary>
        static BlankCloudHubButtonCache()
        {
            Instance = new BlankCloudHubButtonCache(BlankDialPadItem.Instance as BlankDialPadItem);
        }

        private BlankCloudHubButtonCache(BlankDialPadItem underlying) : base(underlying)
        {
        }

        public override object ToCloudHubPacket(ICloudHubService cloudHubService, int buttonPageIndex)
        {
            var packet = ButtonSimpleUsbPacket.BlankButton();
            // The page index is narrowed to a byte, so it must lie in 0 to 255 to address the
            // intended button.
            packet.ButtonNumber = (byte) buttonPageIndex;
            return packet;
        }

        public object ToFloatCloudHubPacket(ICloudHubService cloudHubService, int buttonPageIndex)
        {
            var floatPacket = new ButtonUsbPacket
            {
                Header = 1,
                PageNumber = 1,
                ButtonNumber = (byte) buttonPageIndex,
                TextColor = CloudHubSettings.Colors[CloudHubSettings.Color.OfflineForegroundColor],
                BlinkBackgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.OfflineBackgroundColor],
                BlinkDutyCycle = 100, // 100%
                BlinkRateHz = 1,
            };

            // Header starts at 1 and this sets its top bit, giving 0x81 for the float packet.
            floatPacket.Header |= 0x80;

            floatPacket.InfoLeft.TextColor = floatPacket.TextColor;
            floatPacket.BackgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.OfflineBackgroundColor];
            floatPacket.BorderColor = CloudHubSettings.Colors[CloudHubSettings.Color.OfflineBorderColor];

            floatPacket.InfoLeft.Opacity = 255; // no shading

            // Label fills the label and both info fields, and Float fills the detail field. Each
            // is limited by its own max-char constant.
            floatPacket.Label = CloudHubByteCopyExtension.GetBytes(Label, Constants.BUTTON_LABEL_MAX_CHARS, true);
            floatPacket.Detail = CloudHubByteCopyExtension.GetBytes(Float, Constants.BUTTON_DETAILS_MAX_CHARS, true);

            floatPacket.InfoLeft.Info = CloudHubByteCopyExtension.GetBytes(Label, Constants.BUTTON_LEFT_INFO_MAX_CHARS, true);
            floatPacket.InfoRight.Info = CloudHubByteCopyExtension.GetBytes(Label, Constants.BUTTON_RIGHT_INFO_MAX_CHARS, true);

            // Both icon fields are zero-filled: one byte on the left and two on the right.
            floatPacket.InfoLeft.Icon = new byte[1] { 0 };
            floatPacket.InfoRight.Icon = new byte[2] { 0, 0 };

            return floatPacket;
        }

        public override bool Sync(ICloudHubService cloudHubService)
        {
            return false; // nothing to send
        }

        public override object ToSymButtonState(ICloudHubService cloudHubService)
        {
            return null;
        }
    }
}
