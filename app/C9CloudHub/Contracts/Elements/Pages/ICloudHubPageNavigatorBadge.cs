/*
 * Adds a settable badge string to a navigator.
 */
namespace C9CloudHub.Contracts.Elements.Pages
{
    public interface ICloudHubPageNavigatorBadge:
        ICloudHubPageNavigator
    {
        string Badge { get; set; }
    }
}
