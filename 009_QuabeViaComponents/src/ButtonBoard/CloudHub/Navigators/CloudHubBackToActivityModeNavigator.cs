/*
 * Handles the CLOSE key. On press it logs a KPI event that depends on the current mode and then
 * always switches to Activity mode; releases do nothing.
 */
using DrameNix.Common.Components.Logging;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Contracts;
using C9Logging.Contracts;

namespace QuabeVia.Components.ButtonBoard.CloudHub.Navigators
{
    public class CloudHubBackToActivityModeNavigator : ICloudHubPageNavigator
    {
        private static readonly ILogService _logService = LogService.Instance;
        public string Label
        {
            get
            {
                return "CLOSE";
            }
        }

        public static ICloudHubPageNavigator Instance { get; } = new CloudHubBackToActivityModeNavigator();

        private CloudHubBackToActivityModeNavigator()
        {
        }

        public void Invoke
        (ICloudHubService cloudHubService, bool pressed)
        {
            if (pressed)
            {
                // Both checks read the mode before SwitchMode runs. In Activity mode the switch
                // still happens even though it is already the mode. Any other mode logs no KPI but
                // still switches.
                if (cloudHubService.ModeFactory.CurrentMode.Mode == CloudHubMode.Volume)
                {
                    _logService.Kpi("Volume mode close key used on CloudHub.");
                }

                if (cloudHubService.ModeFactory.CurrentMode.Mode == CloudHubMode.Activity)
                {
                    _logService.Kpi("Go To close key used on CloudHub.");
                }

                cloudHubService.ModeFactory.SwitchMode(CloudHubMode.Activity);
            }
        }
    }
}
