/*
 * Declares a labelled navigator invoked with a pressed state.
 */
using C9CloudHub.Contracts.Services;

namespace C9CloudHub.Contracts.Elements.Pages
{
    public interface ICloudHubPageNavigator
    {
        string Label { get; }
        void Invoke(ICloudHubService cloudHubService, bool pressed);
    }
}
