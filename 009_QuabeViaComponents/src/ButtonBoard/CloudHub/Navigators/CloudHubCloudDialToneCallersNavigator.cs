/*
 * Handles the CALLERS key on press. When the current call well is a splittable conference, it
 * enters split mode, syncs the conference and has the current mode repaint the call well. Any
 * other call well, or none, leaves the key with no effect.
 */
using DrameNix.Common.DialPadState.CloudHub;

namespace QuabeVia.Components.ButtonBoard.CloudHub.Navigators
{
    public class CloudHubCloudDialToneCallersNavigator : ICloudHubPageNavigator
    {
        public string Label
        {
            get
            {
                return "CALLERS";
            }
        }

        public static ICloudHubPageNavigator Instance { get; } = new CloudHubCloudDialToneCallersNavigator();

        private CloudHubCloudDialToneCallersNavigator()
        {
        }

        public void Invoke
        (ICloudHubService cloudHubService, bool pressed)
        {
            if (!pressed)
            {
                return;
            }

            ICdtSplittableConferenceCloudHubCallWell conference = cloudHubService.Storage.GetCurrentCallWell() as ICdtSplittableConferenceCloudHubCallWell;
            if (conference != null)
            {
                conference.EnterSplitMode();
                // ItemsChanged is OR-ed into the result, so the repaint always sees that flag set,
                // whatever Sync reported.
                CloudHubCallWellSyncResult syncResult = conference.Sync(cloudHubService) | CloudHubCallWellSyncResult.ItemsChanged;
                // The call well is fetched from storage again here instead of reusing conference.
                cloudHubService.ModeFactory.CurrentMode.RepaintCurrentCallWell(cloudHubService, cloudHubService.Storage.GetCurrentCallWell(), syncResult);
            }
        }
    }
}
