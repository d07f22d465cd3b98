/*
 * Switches the CloudHub into History mode when its key goes down and also carries badge text
 * through the ICloudHubPageNavigatorBadge contract.
 */
using DrameNix.Common.DialPadState.CloudHub;

namespace QuabeVia.Components.ButtonBoard.CloudHub.Navigators
{
    public class CloudHubHistoryNavigator : ICloudHubPageNavigatorBadge
    {
        public string Label { get; } = "HISTORY";

        public static ICloudHubPageNavigatorBadge Instance { get; }

        /// <summary>
        /// Other code can set the badge through the shared Instance; this class only initialises
        /// it.
        /// </summary>
        public string Badge { get; set; }
        
        static CloudHubHistoryNavigator()
        {
            Instance = new CloudHubHistoryNavigator();
        }

        private CloudHubHistoryNavigator()
        {
            // Starts the badge as an empty string rather than null, so readers always get a
            // string.
            Badge = string.Empty;
        }

        public void Invoke(ICloudHubService cloudHubService, bool pressed)
        {
            if (!pressed)
            {
                return;
            }

            cloudHubService.ModeFactory.SwitchMode(CloudHubMode.History);
        }
    }
}
