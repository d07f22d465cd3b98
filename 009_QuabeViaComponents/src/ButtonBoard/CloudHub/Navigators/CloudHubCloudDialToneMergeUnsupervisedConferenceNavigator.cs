/*
 * Handles the MERGE key when merging into an unsupervised conference. On a press, if the current
 * well is a cloud dial tone transfer conference well, it queues CompleteUnsupervisedConference for
 * leg 2 on the dispatcher, guarded by leg 2's CanCompleteConference. It then logs a Kpi entry.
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
    public class CloudHubCloudDialToneMergeUnsupervisedConferenceNavigator : ICloudHubPageNavigator
    {

        /// <summary>
        /// Static logger from LogService.Instance, shared by every call.
        /// </summary>
        private static readonly ILogService _logService = LogService.Instance;

        public string Label => "MERGE";

        public static ICloudHubPageNavigator Instance { get; } = new CloudHubCloudDialToneMergeUnsupervisedConferenceNavigator();

        private CloudHubCloudDialToneMergeUnsupervisedConferenceNavigator()
        {
        }

        public void Invoke(ICloudHubService cloudHubService, bool pressed)
        {
            if (!pressed)
            {
                return;
            }

            // The as cast returns null for other well types, and that path skips the dispatcher.
            var callWell = cloudHubService.Storage.GetCurrentCallWell() as CloudDialToneCloudHubTransferConferenceCallWell;
            if (callWell != null)
            {
                cloudHubService.DispatcherProvider.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    // Leg 2's state is read when the queued action executes, so a change after the
                    // press is respected.
                    if (callWell.Underlying.Leg2Call.State.CanCompleteConference())
                    {
                        callWell.Underlying.CdtManager.CompleteUnsupervisedConference(callWell.Underlying.Leg2Call, InvokeSource.UserAction);
                    }
                }
                    ));
            }
            // This entry is logged for every press, outside the null check.
            _logService.Kpi("Merge key used on cdt conference call on CloudHub.");
        }
    }
}
