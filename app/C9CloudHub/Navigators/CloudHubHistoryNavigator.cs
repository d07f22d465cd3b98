/*
 * Handles the HISTORY key, which switches to History mode on a press. It also carries a settable
 * Badge string alongside its fixed label.
 */
namespace C9CloudHub.Navigators
{
    using C9CloudHub.Contracts.Elements.Pages;
    using C9CloudHub.Contracts.Modes;
    using C9CloudHub.Contracts.Services;

    public class CloudHubHistoryNavigator : ICloudHubPageNavigatorBadge
    {
        static CloudHubHistoryNavigator()
        {
            Instance = new CloudHubHistoryNavigator();
        }

        private CloudHubHistoryNavigator()
        {
        }

        public string Label => "HISTORY";

        public static ICloudHubPageNavigatorBadge Instance { get; }

        /// <summary>
        /// Badge starts empty and can be set by any holder of the shared instance. Invoke neither
        /// reads nor changes it.
        /// </summary>
        public string Badge { get; set; } = string.Empty;

        public void Invoke(
            ICloudHubService cloudHubService,
            bool pressed)
        {
            // Releases are ignored. Only a press switches the mode.
            if (!pressed)
            {
                return;
            }

            //this is how other navigators invoke the selected mode
            cloudHubService.ModeFactory.SwitchMode(CloudHubMode.History);
        }
    }
}
