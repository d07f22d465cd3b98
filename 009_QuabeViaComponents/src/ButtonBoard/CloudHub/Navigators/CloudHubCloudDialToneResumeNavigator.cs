/*
 * Handles the RESUME key for cloud dial tone transfers. On a press, when the current well is a
 * transfer conference well or its leg 1 well, it tries to resume leg 1 by invoking that line
 * appearance in Select mode through its CdtManager. It then logs a Kpi entry on every press.
 */
using DrameNix.Common.Components.Logging;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Contracts;
using QuabeVia.Components.ButtonBoard.CloudHub.CallWells;
using QuabeVia.Components.Cdt;
using QuabeVia.Components.DialBoard.Button;
using C9Logging.Contracts;

namespace QuabeVia.Components.ButtonBoard.CloudHub.Navigators
{
    public class CloudHubCloudDialToneResumeNavigator : ICloudHubPageNavigator
    {
        /// <summary>
        /// Shared logger from the LogService singleton.
        /// </summary>
        private static readonly ILogService _logService = LogService.Instance;

        public string Label => "RESUME";

        public static ICloudHubPageNavigator Instance { get; } = new CloudHubCloudDialToneResumeNavigator();

        private CloudHubCloudDialToneResumeNavigator()
        {
        }

        public void Invoke(ICloudHubService cloudHubService, bool pressed)
        {
            if (!pressed)
            {
                return;
            }
            // For both well types, the leg to resume is Underlying.Leg1Call.
            var callWell = cloudHubService.Storage.GetCurrentCallWell();
            if (callWell is CloudDialToneCloudHubTransferConferenceCallWell cdtCallWell)
            {
                Resume(cdtCallWell.Underlying.Leg1Call);
            }

            // Storage is read again, and the leg 1 well type is tested against that result.
            callWell = cloudHubService.Storage.GetCurrentCallWell();
            if (callWell is CloudDialToneCloudHubTransferConferenceLeg1CallWell leg1CdtCallWell)
            {
                Resume(leg1CdtCallWell.Underlying.Leg1Call);
            }

            // This entry is logged on every press, whether or not either well type matched.
            _logService.Kpi("Resume key pressed on cdt call on CloudHub");
        }

        /// <summary>
        /// Invokes the leg's line appearance in Select mode only when its state reports CanResume,
        /// and otherwise does nothing. It runs on the calling thread, not through the dispatcher.
        /// </summary>
        private void Resume(ICdtExtensionAppearanceModel leg1)
        {
            if (leg1.State.CanResume())
            {
                leg1.CdtManager.InvokeLineAppearance(leg1, InvokeSource.UserAction, CloudDialToneInvokeMode.Select, null, true, false, false, null, null);
            }
        }
    }
}
