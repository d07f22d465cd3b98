/*
 * Handles the TRANSFER key on a cloud dial tone transfer conference well. On a press it queues, on
 * the dispatcher, a CompleteTransfer call for the second leg. The call runs only when leg 1 is in
 * transfer hold and leg 2 accepts a transfer between the two legs' extension numbers. It then logs
 * a Kpi entry.
 */
using DrameNix.Common.Components.Logging;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Contracts;
using QuabeVia.Components.ButtonBoard.CloudHub.CallWells;
using QuabeVia.Components.Cdt;
using C9Logging.Contracts;

namespace QuabeVia.Components.ButtonBoard.CloudHub.Navigators
{
    public class CloudHubCloudDialToneMergeTransferNavigator : ICloudHubPageNavigator
    {

        /// <summary>
        /// Shared logger taken from LogService.Instance.
        /// </summary>
        private static readonly ILogService _logService = LogService.Instance;

        public string Label => "TRANSFER";

        public static ICloudHubPageNavigator Instance { get; } = new CloudHubCloudDialToneMergeTransferNavigator();

        private CloudHubCloudDialToneMergeTransferNavigator()
        {
        }

        public void Invoke(ICloudHubService cloudHubService, bool pressed)
        {
            if (!pressed)
            {
                return;
            }
            // A null result from the cast skips queueing entirely.
            var callWell = cloudHubService.Storage.GetCurrentCallWell() as CloudDialToneCloudHubTransferConferenceCallWell;
            if (callWell != null)
            {
                cloudHubService.DispatcherProvider.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    // Both conditions must hold when the action runs: leg 1 must report
                    // IsITransferHold, and leg 2's state must accept CanCompleteTransfer for leg
                    // 1's and leg 2's extension numbers in that order.
                    if (callWell.Underlying.Leg1Call.State.IsITransferHold &&
                        callWell.Underlying.Leg2Call.State.CanCompleteTransfer(callWell.Underlying.Leg1Call.ExtensionViewModel.ExtensionNumber, callWell.Underlying.Leg2Call.ExtensionViewModel.ExtensionNumber))
                    {
                        callWell.Underlying.CdtManager.CompleteTransfer(callWell.Underlying.Leg2Call, InvokeSource.UserAction);
                    }
                }
                    ));
            }
            // This entry is logged on every press, outside the null check.
            _logService.Kpi("Transfer key used on cdt call on CloudHub.");
        }
    }
}
