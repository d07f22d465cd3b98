/*
 * Holds the three navigators for the left, middle and right key slots. All three are set once in
 * the constructor and are read-only afterward.
 */
namespace C9CloudHub.Navigators
{
    using C9CloudHub.Contracts.Elements.Pages;

    public class CloudHubPageNavigators : ICloudHubPageNavigators
    {
        public CloudHubPageNavigators(
            ICloudHubPageNavigator left,
            ICloudHubPageNavigator middle,
            ICloudHubPageNavigator right)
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
