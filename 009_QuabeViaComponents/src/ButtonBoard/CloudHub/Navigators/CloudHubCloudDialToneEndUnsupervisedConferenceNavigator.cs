/*
 * Handles the END FOR ALL key. On a press, if the current call well is a cloud dial tone
 * unsupervised conference well, it asks that well's CdtManager to end the unsupervised conference
 * on its line appearance.
 */
using DrameNix.Common.DialPadState.CloudHub;
using QuabeVia.Components.ButtonBoard.CloudHub.CallWells;

namespace QuabeVia.Components.ButtonBoard.CloudHub.Navigators
{
    public class CloudHubCloudDialToneEndUnsupervisedConferenceNavigator : ICloudHubPageNavigator
    {
        public string Label => "END FOR ALL";

        public static ICloudHubPageNavigator Instance { get; } = new CloudHubCloudDialToneEndUnsupervisedConferenceNavigator();

        private CloudHubCloudDialToneEndUnsupervisedConferenceNavigator()
        {
        }

        public void Invoke(ICloudHubService cloudHubService, bool pressed)
        {
            if (!pressed)
            {
                return;
            }
            // This call is made directly, with no dispatcher and no capability check first; any
            // other well type is ignored.
            if (cloudHubService.Storage.GetCurrentCallWell() is CloudDialToneCloudHubUnsupervisedConferenceCallWell callWell)
            {
                callWell.Underlying.CdtManager.EndUnsupervisedConference(DrameNix.Common.DialPadState.InvokeSource.UserAction, callWell.Underlying.LineAppearance);
            }
        }
    }
}
