/*
 * Handles a CONFERENCE key shown during a cloud dial tone transfer. It completes an unsupervised
 * conference rather than a regular one. On a press, a current transfer conference well gets a
 * queued CompleteUnsupervisedConference on its second leg, and a Kpi entry is logged.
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
    public class CloudHubCloudDialToneMergeUnsupervisedConferenceFromTransferNavigator : ICloudHubPageNavigator
    {
        /// <summary>
        /// Logger obtained once from the LogService singleton.
        /// </summary>
        private static readonly ILogService _logService = LogService.Instance;

        public string Label => "CONFERENCE";

        public static ICloudHubPageNavigator Instance { get; } = new CloudHubCloudDialToneMergeUnsupervisedConferenceFromTransferNavigator();

        private CloudHubCloudDialToneMergeUnsupervisedConferenceFromTransferNavigator()
        {
        }

        public void Invoke(ICloudHubService cloudHubService, bool pressed)
        {
            if (!pressed)
            {
                return;
            }

            // A current well of another type gives null here, and then nothing is queued.
            var callWell = cloudHubService.Storage.GetCurrentCallWell() as CloudDialToneCloudHubTransferConferenceCallWell;
            if (callWell != null)
            {
                cloudHubService.DispatcherProvider.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    // The guard is CanCompleteConference, the same check used by the regular
                    // conference path, evaluated when the dispatcher runs the action.
                    if (callWell.Underlying.Leg2Call.State.CanCompleteConference())
                    {
                        callWell.Underlying.CdtManager.CompleteUnsupervisedConference(callWell.Underlying.Leg2Call, InvokeSource.UserAction);
                    }
                }
                    ));
            }
            // The Kpi entry is logged on every press, even when no transfer conference well was
            // current.
            _logService.Kpi("Merge conference key used on cdt transfer call on CloudHub.");
        }
    }
}
