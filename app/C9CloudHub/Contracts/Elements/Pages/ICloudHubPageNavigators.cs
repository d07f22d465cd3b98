/*
 * Declares three navigator slots: left, middle and right.
 */
namespace C9CloudHub.Contracts.Elements.Pages
{
    public interface ICloudHubPageNavigators
    {
        ICloudHubPageNavigator Left { get; }
        ICloudHubPageNavigator Middle { get; }
        ICloudHubPageNavigator Right { get; }
    }
}
