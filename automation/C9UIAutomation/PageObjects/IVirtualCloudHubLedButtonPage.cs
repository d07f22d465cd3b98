// Stands in for C9UIAutomation.PageObjects.IVirtualCloudHubLedButtonPage, which the parts name but do not hold: written from its implementers and callers.
using C9CloudHub.Contracts;
namespace C9UIAutomation.PageObjects
{
    public interface IVirtualCloudHubLedButtonPage : IVirtualCloudHubButtonPage
    {
        void Press();
    }
}
