/*
 * Handles the PREVIOUS key in the splittable conference view. On press it steps the conference
 * back to its previous child, syncs it and repaints the current call well. If the current call
 * well is not a splittable conference, nothing happens.
 */
using DrameNix.Common.DialPadState.CloudHub;

namespace QuabeVia.Components.ButtonBoard.CloudHub.Navigators
{
    public class CloudHubCloudDialTonePreviousNavigator : ICloudHubPageNavigator
    {
        public string Label
        {
            get
            {
                return "PREVIOUS";
            }
        }

        public static ICloudHubPageNavigator Instance { get; } = new CloudHubCloudDialTonePreviousNavigator();

        private CloudHubCloudDialTonePreviousNavigator()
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
                conference.GoPreviousChild();
                // The Sync result reaches the repaint as it is. Only the CALLERS navigator adds
                // ItemsChanged.
                CloudHubCallWellSyncResult syncResult = conference.Sync(cloudHubService);
                cloudHubService.ModeFactory.CurrentMode.RepaintCurrentCallWell(cloudHubService, cloudHubService.Storage.GetCurrentCallWell(), syncResult);
            }
        }
    }
}
