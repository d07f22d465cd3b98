/*
 * Handles the CLOSE key. On a press it logs a KPI message chosen by the mode being left, then
 * switches to Activity mode.
 */
namespace C9CloudHub.Navigators
{
    using C9CloudHub.Contracts.Elements.Pages;
    using C9CloudHub.Contracts.Modes;
    using C9CloudHub.Contracts.Services;
    using C9Logging.Contracts;
    using DrameNix.Common.Components.Logging;

    public class CloudHubBackToActivityModeNavigator : ICloudHubPageNavigator
    {
        private static readonly ILogService _logService;

        static CloudHubBackToActivityModeNavigator()
        {
            _logService = LogService.Instance;
            Instance = new CloudHubBackToActivityModeNavigator();
        }

        private CloudHubBackToActivityModeNavigator()
        {
        }

        public string Label => "CLOSE";

        public static ICloudHubPageNavigator Instance { get; }

        public void Invoke(
            ICloudHubService cloudHubService,
            bool pressed)
        {
            if (pressed)
            {
                // Adjust and Activity each log their own message. From any other mode nothing is
                // logged, but the switch below still happens.
                if (cloudHubService.ModeFactory.CurrentMode.Mode == CloudHubMode.Adjust)
                {
                    _logService.Kpi("Volume mode close key used on CloudHub.");
                }

                if (cloudHubService.ModeFactory.CurrentMode.Mode == CloudHubMode.Activity)
                {
                    _logService.Kpi("Go To close key used on CloudHub.");
                }

                // The switch runs even when the current mode is already Activity.
                cloudHubService.ModeFactory.SwitchMode((CloudHubMode.Activity));
            }
        }
    }
}
