/*
 * Handles the DEVICE key. On a press it records the current call well as the source for a device
 * toggle and logs a KPI event.
 */
namespace C9CloudHub.Navigators
{
    using C9CloudHub.Contracts.Elements.Pages;
    using C9CloudHub.Contracts.Services;
    using C9Logging.Contracts;
    using DrameNix.Common.Components.Logging;

    public class CloudHubDeviceNavigator : ICloudHubPageNavigator
    {
        private static readonly ILogService _logService;

        static CloudHubDeviceNavigator()
        {
            _logService = LogService.Instance;
            Instance = new CloudHubDeviceNavigator();
        }

        private CloudHubDeviceNavigator()
        {
        }

        public string Label => "DEVICE";

        public static ICloudHubPageNavigator Instance { get; }

        public void Invoke(
            ICloudHubService cloudHubService,
            bool pressed)
        {
            if (pressed)
            {
                // The navigator only stores the call well in ToggleDeviceFrom and performs no
                // device change itself. Whatever GetCurrentCallWell returns is stored unchecked.
                cloudHubService.Storage.ToggleDeviceFrom = cloudHubService.Storage.GetCurrentCallWell();
                _logService.Kpi("Device key used on CloudHub.");
            }
        }
    }
}
