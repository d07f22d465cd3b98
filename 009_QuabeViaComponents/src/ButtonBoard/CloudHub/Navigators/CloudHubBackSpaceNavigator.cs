/*
 * Handles the BACKSPACE key on press. It looks up the current call well, and only if that call
 * well implements IDialPadProgressAware does it delete from the dial pad of the call well's device
 * target and record a KPI event.
 */
using DrameNix.Common.Components.Logging;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Contracts;
using C9Logging.Contracts;

namespace QuabeVia.Components.ButtonBoard.CloudHub.Navigators
{
    public class CloudHubBackSpaceNavigator : ICloudHubPageNavigator
    {
        private static readonly ILogService _logService = LogService.Instance;
        public static ICloudHubPageNavigator Instance { get; } = new CloudHubBackSpaceNavigator();

        private CloudHubBackSpaceNavigator()
        {
        }

        public string Label
        {
            get
            {
                return "BACKSPACE";
            }
        }

        public void Invoke
        (ICloudHubService cloudHubService, bool pressed)
        {
            if (!pressed)
            {
                return;
            }

            ICloudHubCallWell callWell = cloudHubService.Storage.GetCurrentCallWell();

            // A null call well fails the is test, so nothing is deleted and no KPI is logged.
            if (callWell is IDialPadProgressAware)
            {
                cloudHubService.DialPadDelete(callWell.DeviceTarget);
                _logService.Kpi("Backspace key used on CloudHub.");
            }
        }
    }
}
