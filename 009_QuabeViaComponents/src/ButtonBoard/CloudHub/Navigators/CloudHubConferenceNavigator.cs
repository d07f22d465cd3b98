/*
 * Handles the CONFERENCE key for PBX calls on the CloudHub. On a press, if the current well is a
 * PbxCloudHubCallWell, it queues on the dispatcher a conference hold of the well's displayed call.
 * The hold is guarded by the PbxManager's CanConferenceHold, and a Kpi entry is logged.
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
    public class CloudHubConferenceNavigator : ICloudHubPageNavigator
    {
        /// <summary>
        /// Logger taken once from LogService.Instance.
        /// </summary>
        private static readonly ILogService _logService = LogService.Instance;


        public string Label => "CONFERENCE";

        public static ICloudHubPageNavigator Instance { get; } = new CloudHubConferenceNavigator();

        private CloudHubConferenceNavigator()
        {
        }

        public void Invoke(ICloudHubService cloudHubService, bool pressed)
        {
            if (!pressed)
            {
                // Releases return without acting.
                return;
            }
            var callWell = cloudHubService.Storage.GetCurrentCallWell();
            if (callWell is PbxCloudHubCallWell pbxCloudHubCallWell)
            {
                cloudHubService.DispatcherProvider.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    // The PbxManager decides eligibility for the displayed call at the time the
                    // queued action runs.
                    if (pbxCloudHubCallWell.Underlying.PbxManager.CanConferenceHold(pbxCloudHubCallWell.Underlying.DisplayedCall))
                    {
                        pbxCloudHubCallWell.Underlying.PbxManager.ConferenceHoldPbx(pbxCloudHubCallWell.Underlying.DisplayedCall, InvokeSource.UserAction, true);
                    }
                }
                    ));
                // This entry is logged only when a PBX well matched, but before the queued guard
                // has been evaluated.
                _logService.Kpi("Conference key used on pbx call on CloudHub.");
            }
        }
    }
}
