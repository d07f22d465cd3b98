/*
 * Handles a CONFERENCE key shown during a cloud dial tone transfer. On a press, if the current
 * well is a transfer conference well, it queues on the dispatcher a request to complete a
 * conference using the second leg call. It then logs a Kpi entry.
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
    public class CloudHubCloudDialToneMergeConferenceFromTransferNavigator : ICloudHubPageNavigator
    {
        /// <summary>
        /// Logger shared by all presses, taken once from LogService.Instance.
        /// </summary>
        private static readonly ILogService _logService = LogService.Instance;

        public string Label => "CONFERENCE";

        public static ICloudHubPageNavigator Instance { get; } = new CloudHubCloudDialToneMergeConferenceFromTransferNavigator();

        private CloudHubCloudDialToneMergeConferenceFromTransferNavigator()
        {
        }

        public void Invoke(ICloudHubService cloudHubService, bool pressed)
        {
            if (!pressed)
            {
                return;
            }
            // The result is null when the current well is of another type; in that case nothing is
            // queued.
            var callWell = cloudHubService.Storage.GetCurrentCallWell() as CloudDialToneCloudHubTransferConferenceCallWell;
            if (callWell != null)
            {
                cloudHubService.DispatcherProvider.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    // The second leg's state is asked whether a conference can be completed when
                    // the dispatcher runs the action, not at press time.
                    if (callWell.Underlying.Leg2Call.State.CanCompleteConference())
                    {
                        callWell.Underlying.CdtManager.CompleteConference(callWell.Underlying.Leg2Call, InvokeSource.UserAction);
                    }
                }
                    ));
            }
            // This line is outside the null check, so the entry is logged on every press, even
            // when no transfer conference well was current.
            _logService.Kpi("Merge conference key used on cdt transfer call on CloudHub.");
        }
    }
}
