/*
 * Completes a PBX conference from the CloudHub merge key. On a press, if the current call well is
 * a PBX one, it asks that well's PBX manager whether the stored second conference leg can be
 * merged. It completes the merge only when the manager agrees, marking the request as coming from
 * hardware.
 */
using DrameNix.Common.Components.Logging;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Contracts;
using QuabeVia.Components.Pbx;
using C9Logging.Contracts;

namespace QuabeVia.Components.ButtonBoard.CloudHub.Navigators
{
    public class CloudHubMergeConferenceNavigator : ICloudHubPageNavigator
    {
        private static readonly ILogService _logService;

        public string Label { get; } = "MERGE";

        public static ICloudHubPageNavigator Instance { get; }

        static CloudHubMergeConferenceNavigator()
        {
            _logService = LogService.Instance;

            Instance = new CloudHubMergeConferenceNavigator();
        }

        private CloudHubMergeConferenceNavigator()
        {
        }

        public void Invoke(ICloudHubService cloudHubService, bool pressed)
        {
            if (pressed)
            {
                if (cloudHubService.Storage.GetCurrentCallWell() is ICloudHubPbxCallWell cloudHubPbxCallWell)
                {
                    IPbxManager pbxManager = cloudHubPbxCallWell.GetPbxManager();
                    // ConferenceLeg2 is converted with as, so a value that is not an ICallModel
                    // becomes null before CanCompleteConference sees it.
                    ICallModel callModel = cloudHubService.Storage.ConferenceLeg2 as ICallModel;

                    // The merge runs only when the manager allows it; otherwise the press has no
                    // call effect.
                    if (pbxManager.CanCompleteConference(callModel))
                    {
                        pbxManager.CompleteConference(callModel, InvokeSource.Hardware);
                    }
                }
                
                // Logged on every press, even when the call well is not a PBX one or the
                // conference could not be completed.
                _logService.Kpi("Merge key used on pbx conference call on CloudHub.");
            }
        }
    }
}
