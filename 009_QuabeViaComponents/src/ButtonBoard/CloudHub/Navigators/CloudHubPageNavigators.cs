/*
 * Holds the navigators for the left, middle and right keys of a CloudHub page. The properties have
 * only getters, so the three navigators are fixed when the object is constructed.
 */
using DrameNix.Common.DialPadState.CloudHub;

namespace QuabeVia.Components.ButtonBoard.CloudHub.Navigators
{
    public class CloudHubPageNavigators : ICloudHubPageNavigators
    {
        public CloudHubPageNavigators(ICloudHubPageNavigator left, ICloudHubPageNavigator middle, ICloudHubPageNavigator right)
        {
            Left = left;
            Middle = middle;
            Right = right;
        }

        public ICloudHubPageNavigator Left { get; }

        public ICloudHubPageNavigator Middle { get; }

        public ICloudHubPageNavigator Right { get; }
    }
}
