/*
 * Handles the TRANSFER key for cloud dial tone calls. On a press, a current well of the plain or
 * the unsupervised conference cloud dial tone type gets a transfer hold of its line appearance,
 * queued on the dispatcher. Each matching branch logs a Kpi entry.
 */
using DrameNix.Common.Components.Logging;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CloudHub;
using QuabeVia.Components.ButtonBoard.CloudHub.CallWells;
using QuabeVia.Components.Cdt;

namespace QuabeVia.Components.ButtonBoard.CloudHub.Navigators
{
    public class CloudHubCloudDialToneTransferNavigator : ICloudHubPageNavigator
    {
        public string Label => "TRANSFER";

        /// <summary>
        /// Single shared instance, reachable only through this property since the constructor is
        /// private.
        /// </summary>
        public static ICloudHubPageNavigator Instance { get; } = new CloudHubCloudDialToneTransferNavigator();

        private CloudHubCloudDialToneTransferNavigator()
        {
        }

        public void Invoke(ICloudHubService cloudHubService, bool pressed)
        {
            if (!pressed)
            {
                // A release returns immediately, and nothing is queued or logged.
                return;
            }
            var callWell = cloudHubService.Storage.GetCurrentCallWell();
            if (callWell is CloudDialToneCloudHubCallWell cdtCallWell)
            {
                cloudHubService.DispatcherProvider.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    // CanTransferHold is checked when the dispatcher runs the action, so a line
                    // that can no longer be put on transfer hold by then is left unchanged.
                    if (cdtCallWell.Underlying.LineAppearance.CanTransferHold)
                    {
                        cdtCallWell.Underlying.CdtManager.TransferHold(cdtCallWell.Underlying.LineAppearance, InvokeSource.UserAction, true);
                    }
                }
                    ));
                // This entry is logged right after queueing, before the action has run and
                // regardless of its guard.
                LogService.Instance.Kpi("Transfer key used on cdt call on CloudHub.");
            }

            // The current well is re-read, and the unsupervised conference type is tested on the
            // fresh result.
            callWell = cloudHubService.Storage.GetCurrentCallWell();
            if (callWell is CloudDialToneCloudHubUnsupervisedConferenceCallWell cdtUnsupervisedCallWell)
            {
                cloudHubService.DispatcherProvider.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    if (cdtUnsupervisedCallWell.Underlying.LineAppearance.CanTransferHold)
                    {
                        cdtUnsupervisedCallWell.Underlying.CdtManager.TransferHold(cdtUnsupervisedCallWell.Underlying.LineAppearance, InvokeSource.UserAction, true);
                    }
                }
                    ));
                LogService.Instance.Kpi("Transfer key used on cdt call on CloudHub.");
            }
        }
    }
}
