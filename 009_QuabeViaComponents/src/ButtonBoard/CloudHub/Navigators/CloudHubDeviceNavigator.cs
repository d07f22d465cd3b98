/*
 * Handles the DEVICE key. On a press, it stores the current call well in the storage's
 * ToggleDeviceFrom property and logs a Kpi entry; releases do nothing.
 */
using DrameNix.Common.Components.Logging;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Contracts;
using QuabeVia.Components.Cdt;
using C9Logging.Contracts;

namespace QuabeVia.Components.ButtonBoard.CloudHub.Navigators
{
    public class CloudHubDeviceNavigator : ICloudHubPageNavigator
    {
        private static readonly ILogService _logService = LogService.Instance;

        public string Label => "DEVICE";

        public static ICloudHubPageNavigator Instance { get; } = new CloudHubDeviceNavigator();

        private CloudHubDeviceNavigator()
        {
        }

        public void Invoke(ICloudHubService cloudHubService, bool pressed)
        {
            if (pressed)
            {
                // Whatever GetCurrentCallWell returns, null included, overwrites the earlier
                // ToggleDeviceFrom value.
                cloudHubService.Storage.ToggleDeviceFrom = cloudHubService.Storage.GetCurrentCallWell();
                _logService.Kpi("Device key used on CloudHub.");
            }
        }
    }
}
