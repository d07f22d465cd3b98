/*
 * Handles the MERGE key on a cloud dial tone transfer conference well. On a press it queues, on
 * the dispatcher, a CompleteConference call for the second leg, guarded by that leg's
 * CanCompleteConference. It then logs a Kpi entry.
 */
using DrameNix.Common.Components.Logging;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CloudHub;
using QuabeVia.Components.ButtonBoard.CloudHub.CallWells;
using QuabeVia.Components.Cdt;

namespace QuabeVia.Components.ButtonBoard.CloudHub.Navigators
{
    public class CloudHubCloudDialToneMergeConferenceNavigator : ICloudHubPageNavigator
    {
        /// <summary>
        /// Static logger from the LogService singleton, typed by its full interface name.
        /// </summary>
        private static readonly C9Logging.Contracts.ILogService _logService = LogService.Instance;

        public string Label => "MERGE";

        public static ICloudHubPageNavigator Instance { get; } = new CloudHubCloudDialToneMergeConferenceNavigator();

        private CloudHubCloudDialToneMergeConferenceNavigator()
        {
        }

        public void Invoke(ICloudHubService cloudHubService, bool pressed)
        {
            if (!pressed)
            {
                return;
            }
            // Any other well type, or no current well, yields null and queues nothing.
            var callWell = cloudHubService.Storage.GetCurrentCallWell() as CloudDialToneCloudHubTransferConferenceCallWell;
            if (callWell != null)
            {
                cloudHubService.DispatcherProvider.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    // The guard is checked inside the queued action, so it reflects leg 2's state
                    // when the action runs.
                    if (callWell.Underlying.Leg2Call.State.CanCompleteConference())
                    {
                        callWell.Underlying.CdtManager.CompleteConference(callWell.Underlying.Leg2Call, InvokeSource.UserAction);
                    }
                }
                    ));
            }
            // This entry is logged on every press, whether or not a transfer conference well was
            // found.
            _logService.Kpi("Merge key used on cdt conference call on CloudHub.");
        }
    }
}
