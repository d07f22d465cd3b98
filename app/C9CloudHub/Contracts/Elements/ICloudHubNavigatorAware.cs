/*
 * Declares generation of left, middle and right page navigators.
 */
using C9CloudHub.Contracts.Elements.Pages;

namespace C9CloudHub.Contracts.Elements
{
    public interface ICloudHubNavigatorAware
    {
        ICloudHubPageNavigators GenerateNavigators();
    }
}
