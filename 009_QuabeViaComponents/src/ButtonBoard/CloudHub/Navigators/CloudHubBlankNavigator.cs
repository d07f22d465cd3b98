/*
 * An empty label and an Invoke that does nothing on press or release make this navigator a no-op
 * for a key slot.
 */
using DrameNix.Common.DialPadState.CloudHub;

namespace QuabeVia.Components.ButtonBoard.CloudHub.Navigators
{
    public class CloudHubBlankNavigator : ICloudHubPageNavigator
    {
        public string Label
        {
            get
            {
                return string.Empty;
            }
        }

        public static ICloudHubPageNavigator Instance { get; } = new CloudHubBlankNavigator();

        private CloudHubBlankNavigator()
        {
        }

        public void Invoke
        (ICloudHubService cloudHubService, bool pressed)
        {
        }
    }
}
