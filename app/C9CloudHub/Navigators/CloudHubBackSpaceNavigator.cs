/*
 * Handles the BACKSPACE key. On a press it deletes from the dial pad of the current call well's
 * device target and logs a KPI event, but only when that call well is IDialPadProgressAware. Any
 * other press, and every release, has no effect.
 */
namespace C9CloudHub.Navigators
{
    using C9CloudHub.Contracts;
    using C9CloudHub.Contracts.Elements.CallWells;
    using C9CloudHub.Contracts.Elements.Pages;
    using C9CloudHub.Contracts.Services;
    using C9Logging.Contracts;
    using DrameNix.Common.Components.Logging;
    using DrameNix.Common.DialPadState;

    public class CloudHubBackSpaceNavigator : ICloudHubPageNavigator
    {
        private static readonly ILogService _logService;

        static CloudHubBackSpaceNavigator()
        {
            _logService = LogService.Instance;
            Instance = new CloudHubBackSpaceNavigator();
        }

        private CloudHubBackSpaceNavigator()
        {
        }

        public static ICloudHubPageNavigator Instance { get; }

        public string Label => "BACKSPACE";

        public void Invoke(
            ICloudHubService cloudHubService,
            bool pressed)
        {
            // Key releases are ignored.
            if (!pressed)
            {
                return;
            }

            var current = cloudHubService.Storage.GetCurrentCallWell();

            // The pattern test is false for a null call well as well as for one without dial-pad
            // progress, so DialPadDelete is reached only with a non-null well.
            if (current is IDialPadProgressAware)
            {
                cloudHubService.DialPadDelete(current.DeviceTarget);
                _logService.Kpi("Backspace key used on CloudHub.");
            }
        }
    }
}
