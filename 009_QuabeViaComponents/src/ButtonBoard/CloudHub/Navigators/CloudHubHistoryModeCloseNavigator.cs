/*
 * Leaves history mode on a key press. It switches back to Normal mode, resets the stored history
 * page index to the first page and redraws every page of the Normal mode; a release is ignored.
 */
using DrameNix.Common.DialPadState.CloudHub;

namespace QuabeVia.Components.ButtonBoard.CloudHub.Navigators
{
    public class CloudHubHistoryModeCloseNavigator : ICloudHubPageNavigator
    {
        public string Label { get; } = "CLOSE";

        public static ICloudHubPageNavigator Instance { get; }

        static CloudHubHistoryModeCloseNavigator()
        {
            Instance = new CloudHubHistoryModeCloseNavigator();
        }

        private CloudHubHistoryModeCloseNavigator()
        {
        }

        public void Invoke(ICloudHubService cloudHubService, bool pressed)
        {
            if (!pressed)
            {
                return;
            }

            cloudHubService.ModeFactory.SwitchMode(CloudHubMode.Normal);
            // The reset comes before RefreshAll, so nothing drawn afterwards sees the old history
            // page index.
            cloudHubService.Storage.HistoryModeCurrentPageIndex = 0;
            cloudHubService.ModeFactory.CurrentMode.RefreshAll(cloudHubService);
        }
    }
}
