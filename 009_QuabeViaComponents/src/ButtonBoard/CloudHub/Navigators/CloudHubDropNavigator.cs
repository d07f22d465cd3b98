/*
 * Handles the DROP key for composite call wells. On a press, a current well of type
 * CompositeCloudHubCallWell has its ReleaseButtonPress run with the service; any other well, or a
 * release, is ignored.
 */
using DrameNix.Common.Components.Logging;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Contracts;
using QuabeVia.Components.ButtonBoard.CloudHub.CallWells;
using QuabeVia.Components.Cdt;
namespace QuabeVia.Components.ButtonBoard.CloudHub.Navigators
{
    public class CloudHubDropNavigator : ICloudHubPageNavigator
    {
        public string Label => "DROP";

        public static ICloudHubPageNavigator Instance { get; } = new CloudHubDropNavigator();

        private CloudHubDropNavigator()
        {
        }

        public void Invoke(ICloudHubService cloudHubService, bool pressed)
        {
            if (pressed)
            {
                var callWell = cloudHubService.Storage.GetCurrentCallWell() as CompositeCloudHubCallWell;
                if (callWell != null)
                {
                    // This runs directly, with no dispatcher and no Kpi entry.
                    callWell.ReleaseButtonPress(cloudHubService);
                }
            }
        }
    }
}
