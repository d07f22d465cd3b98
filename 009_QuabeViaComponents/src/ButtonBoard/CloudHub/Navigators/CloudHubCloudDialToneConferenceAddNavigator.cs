/*
 * Handles the ADD key on the CloudHub page for cloud dial tone calls. On a press it reads the
 * current call well. If that well is a plain or an unsupervised conference cloud dial tone well,
 * it queues a conference hold of the well's line appearance on the dispatcher and records a Kpi
 * entry.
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
    public class CloudHubCloudDialToneConferenceAddNavigator : ICloudHubPageNavigator
    {
        /// <summary>
        /// Shared logger, taken once from the LogService singleton when the type is first used.
        /// </summary>
        private static readonly ILogService _logService = LogService.Instance;

        public string Label => "ADD";

        /// <summary>
        /// Single shared instance; the private constructor prevents other instances, and the
        /// navigator keeps no per-instance state.
        /// </summary>
        public static ICloudHubPageNavigator Instance { get; } = new CloudHubCloudDialToneConferenceAddNavigator();

        private CloudHubCloudDialToneConferenceAddNavigator()
        {
        }

        public void Invoke(ICloudHubService cloudHubService, bool pressed)
        {
            // Only the press edge acts; a release (pressed false) returns at once.
            if (!pressed)
            {
                return;
            }
            var callWell = cloudHubService.Storage.GetCurrentCallWell();
            if (callWell is CloudDialToneCloudHubCallWell cdtCallWell)
            {
                cloudHubService.DispatcherProvider.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    // This check runs inside the queued action, so it sees the line state at the
                    // time the dispatcher runs it, not at the time of the key press.
                    if (cdtCallWell.Underlying.LineAppearance.CanConferenceHold)
                    {
                        cdtCallWell.Underlying.CdtManager.ConferenceHold(cdtCallWell.Underlying.LineAppearance, InvokeSource.UserAction, true);
                    }
                }

                    ));
                // This entry is logged right after queueing, whether or not CanConferenceHold
                // later lets the hold go ahead.
                _logService.Kpi("Conference key used on cdt call on CloudHub.");
            }

            // The current well is read from storage again before the second type test.
            callWell = cloudHubService.Storage.GetCurrentCallWell();
            if (callWell is CloudDialToneCloudHubUnsupervisedConferenceCallWell cdtUnsupervisedCallWell)
            {
                cloudHubService.DispatcherProvider.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    if (cdtUnsupervisedCallWell.Underlying.LineAppearance.CanConferenceHold)
                    {
                        cdtUnsupervisedCallWell.Underlying.CdtManager.ConferenceHold(cdtUnsupervisedCallWell.Underlying.LineAppearance, InvokeSource.UserAction, true);
                    }
                }

                    ));
                LogService.Instance.Kpi("Conference key used on cdt call on CloudHub.");
            }
        }
    }
}
