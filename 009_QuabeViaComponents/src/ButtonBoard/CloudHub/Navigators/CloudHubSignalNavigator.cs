/*
 * Handles the SIGNAL key. On a press it sends a signal only for gateway buttons: either the
 * shoutdown item selected in a composite call well, or the button of a ringdown call well. The
 * signal command is executed on the dispatcher with a null parameter, and a Kpi entry names which
 * call type was used.
 */
using DrameNix.Common.Components.Logging;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Contracts;
using QuabeVia.Components.ButtonBoard.CloudHub.CallWells;
using QuabeVia.Components.DialBoard.Button;
using C9Logging.Contracts;
using C9CallTypes.ShoutDown;

namespace QuabeVia.Components.ButtonBoard.CloudHub.Navigators
{
    public class CloudHubSignalNavigator : ICloudHubPageNavigator
    {
        /// <summary>
        /// Shared logger from the LogService singleton.
        /// </summary>
        private static readonly ILogService _logService = LogService.Instance;

        public string Label => "SIGNAL";

        public static ICloudHubPageNavigator Instance { get; } = new CloudHubSignalNavigator();

        private CloudHubSignalNavigator()
        {
        }

        public void Invoke(ICloudHubService cloudHubService, bool pressed)
        {
            if (!pressed)
            {
                return;
            }
            // The runtime type of this well picks the path: a composite well, a ringdown well, or
            // neither.
            var callWell = cloudHubService.Storage.GetCurrentCallWell();

            if (callWell is CompositeCloudHubCallWell compositeCallWell)
            {
                // The selected item's underlying object decides the outcome; a non-shoutdown item,
                // or a shoutdown item that is not a gateway button, does nothing.
                var underlying = compositeCallWell.Underlying.SelectedItem.Underlying;
                if (underlying is ShoutDownViewModel shoutDown &&
                    shoutDown.IsGatewayButton)
                {
                    // Execute is queued through BeginInvoke, so the command fires when the
                    // dispatcher runs it, and the Kpi entry below is logged without waiting.
                    cloudHubService.DispatcherProvider.Dispatcher.BeginInvoke(new System.Action(() => shoutDown.InvokeSignalCommand.Execute(null)));
                    _logService.Kpi("Signal key used on Shoutdown call on CloudHub.");
                }
            }
            else if (callWell is RingDownCloudHubCallWell ringDown)
            {
                // Ringdown wells signal only when their button is a gateway button; because of the
                // else if, a composite well never reaches this test.
                if (ringDown.Underlying.Button.IsGatewayButton)
                {
                    cloudHubService.DispatcherProvider.Dispatcher.BeginInvoke(new System.Action(() => ringDown.Underlying.Button.InvokeSignalCommand.Execute(null)));
                    _logService.Kpi("Signal key used on Ringdown call on CloudHub.");
                }
            }

        }
    }
}
