/*
 * Groups the three navigator slots: left, middle and right.
 */
namespace DrameNix.Common.DialPadState.CloudHub
{
    public interface ICloudHubPageNavigators
    {
        ICloudHubPageNavigator Left { get; }
        ICloudHubPageNavigator Middle { get; }
        ICloudHubPageNavigator Right { get; }
    }
}
