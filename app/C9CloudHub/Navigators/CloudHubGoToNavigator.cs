/*
 * Handles the GO TO key. On a press it switches to GoTo mode, refreshes the whole display for that
 * mode and logs a KPI event.
 */
namespace C9CloudHub.Navigators
{
    using C9CloudHub.Contracts.Elements.Pages;
    using C9CloudHub.Contracts.Modes;
    using C9CloudHub.Contracts.Services;
    using C9Logging.Contracts;
    using DrameNix.Common.Components.Logging;

    public class CloudHubGoToNavigator : ICloudHubPageNavigator
    {
        private static readonly ILogService _logService;

        static CloudHubGoToNavigator()
        {
            _logService = LogService.Instance;
            Instance = new CloudHubGoToNavigator();
        }

        private CloudHubGoToNavigator()
        {
        }

        public string Label => "GO TO";

        public static ICloudHubPageNavigator Instance { get; }

        public void Invoke(
            ICloudHubService cloudHubService,
            bool pressed)
        {
            if (pressed)
            {
                //this is how other navigators invoke the goto mode
                cloudHubService.ModeFactory.SwitchMode(CloudHubMode.GoTo);
                // CurrentMode is read after SwitchMode, so RefreshAll runs on the GoTo mode just
                // entered, not the mode that was left.
                cloudHubService.ModeFactory.CurrentMode.RefreshAll(cloudHubService);

                _logService.Kpi("Go To key used on CloudHub.");
            }
        }
    }
}
