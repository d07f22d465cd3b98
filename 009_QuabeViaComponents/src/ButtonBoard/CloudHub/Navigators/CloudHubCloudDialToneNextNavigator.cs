/*
 * Handles the NEXT key in the splittable conference view. On press it moves the conference to its
 * next child, syncs it and repaints the current call well with the sync result. Other call wells
 * ignore the key.
 */
using DrameNix.Common.DialPadState.CloudHub;

namespace QuabeVia.Components.ButtonBoard.CloudHub.Navigators
{
    public class CloudHubCloudDialToneNextNavigator : ICloudHubPageNavigator
    {
        public string Label
        {
            get
            {
                return "NEXT";
            }
        }

        public static ICloudHubPageNavigator Instance { get; } = new CloudHubCloudDialToneNextNavigator();

        private CloudHubCloudDialToneNextNavigator()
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
                conference.GoNextChild();
                // Sync runs after GoNextChild. Its result goes to the repaint unchanged, without
                // the ItemsChanged flag that the CALLERS navigator forces.
                CloudHubCallWellSyncResult syncResult = conference.Sync(cloudHubService);
                cloudHubService.ModeFactory.CurrentMode.RepaintCurrentCallWell(cloudHubService, cloudHubService.Storage.GetCurrentCallWell(), syncResult);
            }
        }
    }
}
