/*
 * Handles CLOSE in History mode. On a press it returns to Activity mode, resets the history page
 * index and refreshes the whole display.
 */
namespace C9CloudHub.Navigators
{
    using C9CloudHub.Contracts;
    using C9CloudHub.Contracts.Elements.Pages;
    using C9CloudHub.Contracts.Modes;
    using C9CloudHub.Contracts.Services;

    public class CloudHubHistoryModeCloseNavigator : ICloudHubPageNavigator
    {
        static CloudHubHistoryModeCloseNavigator()
        {
            Instance = new CloudHubHistoryModeCloseNavigator();
        }

        private CloudHubHistoryModeCloseNavigator()
        {
        }

        public string Label => "CLOSE";

        public static ICloudHubPageNavigator Instance { get; }

        public void Invoke(
            ICloudHubService cloudHubService,
            bool pressed)
        {
            if (!pressed)
            {
                return;
            }

            cloudHubService.ModeFactory.SwitchMode(CloudHubMode.Activity);
            // The index is reset so history paging resumes from page 0. RefreshAll comes last and
            // acts on the Activity mode just switched to.
            cloudHubService.Storage.HistoryModeCurrentPageIndex = 0;
            cloudHubService.ModeFactory.CurrentMode.RefreshAll(cloudHubService);
        }
    }
}
