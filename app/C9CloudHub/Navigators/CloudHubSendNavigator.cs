using C9CallTypes.Intercom.Contracts;
using C9CloudHub.Contracts.Elements.CallWells;
using C9CloudHub.Contracts.Elements.Pages;
using C9CloudHub.Contracts.Services;
using DrameNix.Common.CallWell;
using DrameNix.Common.DialPadState;
using System.Linq;

namespace C9CloudHub.Navigators
{
    /// <summary>
    /// Represents the cloud hub send navigator.
    /// </summary>
    /// <seealso cref="C9CloudHub.Contracts.Elements.Pages.ICloudHubPageNavigator" />
    public class CloudHubSendNavigator : ICloudHubPageNavigator
    {
        /// <inheritdoc/>
        public string Label => "SEND";

        /// <summary>
        /// Gets the singleton instance.
        /// </summary>
        /// <value>
        /// The singleton instance.
        /// </value>
        public static ICloudHubPageNavigator Instance { get; }

        /// <summary>
        /// Initializes static members of the <see cref="CloudHubSendNavigator"/> class.
        /// </summary>
        static CloudHubSendNavigator() { Instance = new CloudHubSendNavigator(); }

        /// <summary>
        /// Prevents a default instance of the <see cref="CloudHubSendNavigator"/> class from being created.
        /// </summary>
        private CloudHubSendNavigator() { }

        /// <inheritdoc/>
        public void Invoke(ICloudHubService cloudHubService, bool pressed)
        {
            // Only the key press acts; the release event is ignored, so one press sends once.
            if (!pressed) return;

            // Sending happens only when the current dial pad item is a dial-tone call well item;
            // any other item makes the key do nothing.
            if (cloudHubService.TraderDialPadService.DialPadItem is ICallWellDialToneDialPadItem dialPadItem)
                dialPadItem.DialPadButtonPad.SendCommand.Execute(this);
        }
    }
}
