/*
 * Produces an ICloudHubPageNavigators set of left, middle and right navigators.
 */
namespace DrameNix.Common.DialPadState.CloudHub
{
    public interface ICloudHubNavigatorAware
    {
        ICloudHubPageNavigators GenerateNavigators();
    }
}
