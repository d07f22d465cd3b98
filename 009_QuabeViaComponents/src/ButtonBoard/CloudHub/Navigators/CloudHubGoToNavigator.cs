/*
 * Puts the CloudHub into GoTo mode when its key goes down, redraws every page of that mode and
 * records a KPI entry; a key release does nothing. One shared instance is built in the static
 * constructor, and the private constructor keeps callers from making others.
 */
using DrameNix.Common.Components.Logging;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Contracts;
using C9Logging.Contracts;

namespace QuabeVia.Components.ButtonBoard.CloudHub.Navigators
{
    public class CloudHubGoToNavigator : ICloudHubPageNavigator
    {
        private static readonly ILogService _logService;

        public string Label { get; } = "GO TO";

        public static ICloudHubPageNavigator Instance { get; }

        static CloudHubGoToNavigator()
        {
            _logService = LogService.Instance;

            Instance = new CloudHubGoToNavigator();
        }

        private CloudHubGoToNavigator()
        {
        }

        public void Invoke(ICloudHubService cloudHubService, bool pressed)
        {
            if (pressed)
            {
                cloudHubService.ModeFactory.SwitchMode(CloudHubMode.GoTo);
                // CurrentMode is read after SwitchMode, so the redraw targets the GoTo mode and
                // not the mode being left.
                cloudHubService.ModeFactory.CurrentMode.RefreshAll(cloudHubService);
                _logService.Kpi("Go To key used on CloudHub.");
            }
        }
    }
}
