/*
 * Sends the digits being dialled when the CloudHub send key goes down, by running the send command
 * of the current dial-tone dial pad item.
 */
using DrameNix.Common.DialPadState.CloudHub;
using QuabeVia.Components.CallWell;

namespace QuabeVia.Components.ButtonBoard.CloudHub.Navigators
{
    public class CloudHubSendNavigator : ICloudHubPageNavigator
    {
        public string Label { get; } = "SEND";

        public static ICloudHubPageNavigator Instance { get; }

        static CloudHubSendNavigator()
        {
            Instance = new CloudHubSendNavigator();
        }

        private CloudHubSendNavigator()
        {
        }

        public void Invoke(ICloudHubService cloudHubService, bool pressed)
        {
            if (!pressed)
            {
                return;
            }

            // Only a CallWellDialToneDialPadItem supplies this send command. With any other item,
            // or none, the press does nothing, and the navigator passes itself as the command
            // parameter.
            if (cloudHubService.TraderDialPadService.DialPadItem is CallWellDialToneDialPadItem callWellDialToneDialPadItem)
            {
                callWellDialToneDialPadItem.DialPadButtonPad.SendCommand.Execute(this);
            }
        }
    }
}
