/*
 * Handles the DROP key for cloud dial tone calls. On a press, a current well of the plain or the
 * unsupervised conference cloud dial tone type is dropped, synced with the service, and repainted
 * by the current mode. This runs directly on the calling thread rather than through the
 * dispatcher.
 */
using DrameNix.Common.DialPadState.CloudHub;

namespace QuabeVia.Components.ButtonBoard.CloudHub.Navigators
{
    public class CloudHubCloudDialToneDropNavigator : ICloudHubPageNavigator
    {
        public string Label => "DROP";

        public static ICloudHubPageNavigator Instance { get; } = new CloudHubCloudDialToneDropNavigator();

        private CloudHubCloudDialToneDropNavigator()
        {
        }

        public void Invoke(ICloudHubService cloudHubService, bool pressed)
        {
            if (pressed)
            {
                // The as cast gives null for any other well type, or for a null current well, and
                // that skips this branch.
                var callWell = cloudHubService.Storage.GetCurrentCallWell() as CallWells.CloudDialToneCloudHubCallWell;
                if (callWell != null)
                {
                    callWell.Drop();
                    var callWellSyncResult = callWell.Sync(cloudHubService);
                    // The well is fetched from storage again for the repaint, so the mode paints
                    // whatever is current after the drop and sync, together with the sync result.
                    cloudHubService.ModeFactory.CurrentMode.RepaintCurrentCallWell(cloudHubService, cloudHubService.Storage.GetCurrentCallWell(), callWellSyncResult);
                }

                // The check is repeated against a fresh read from storage.
                var unsupervisedConferenceCallWell = cloudHubService.Storage.GetCurrentCallWell() as CallWells.CloudDialToneCloudHubUnsupervisedConferenceCallWell;
                if (unsupervisedConferenceCallWell != null)
                {
                    unsupervisedConferenceCallWell.Drop();
                    var callWellSyncResult = unsupervisedConferenceCallWell.Sync(cloudHubService);
                    cloudHubService.ModeFactory.CurrentMode.RepaintCurrentCallWell(cloudHubService, cloudHubService.Storage.GetCurrentCallWell(), callWellSyncResult);
                }
            }
        }
    }
}
