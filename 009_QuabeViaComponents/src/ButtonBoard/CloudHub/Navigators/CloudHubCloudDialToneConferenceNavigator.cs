/*
 * Handles the CONFERENCE key for cloud dial tone calls. On a press, a current well of the plain or
 * the unsupervised conference cloud dial tone type gets a conference hold of its line appearance,
 * queued through the dispatcher. Each matching branch logs a Kpi entry through
 * LogService.Instance.
 */
using DrameNix.Common.Components.Logging;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Contracts;
using QuabeVia.Components.ButtonBoard.CloudHub.CallWells;
using QuabeVia.Components.Cdt;

namespace QuabeVia.Components.ButtonBoard.CloudHub.Navigators
{
    public class CloudHubCloudDialToneConferenceNavigator : ICloudHubPageNavigator
    {
        public string Label => "CONFERENCE";

        /// <summary>
        /// One shared instance is exposed through the interface; the private constructor prevents
        /// others.
        /// </summary>
        public static ICloudHubPageNavigator Instance { get; } = new CloudHubCloudDialToneConferenceNavigator();

        private CloudHubCloudDialToneConferenceNavigator()
        {
        }

        public void Invoke(ICloudHubService cloudHubService, bool pressed)
        {
            // A key release does nothing; only pressed true continues.
            if (!pressed)
            {
                return;
            }
            var callWell = cloudHubService.Storage.GetCurrentCallWell();
            if (callWell is CloudDialToneCloudHubCallWell cdtCallWell)
            {
                cloudHubService.DispatcherProvider.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    // CanConferenceHold is evaluated when the queued action runs, so a line that
                    // changes state before then is left alone.
                    if (cdtCallWell.Underlying.LineAppearance.CanConferenceHold)
                    {
                        cdtCallWell.Underlying.CdtManager.ConferenceHold(cdtCallWell.Underlying.LineAppearance, InvokeSource.UserAction, true);
                    }
                }

                    ));
                // This entry is logged whenever a plain cloud dial tone well matched, even if the
                // queued hold is later skipped.
                LogService.Instance.Kpi("Conference key used on cdt call on CloudHub.");
            }

            // Storage is queried again, and the second type test runs against that fresh result.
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
