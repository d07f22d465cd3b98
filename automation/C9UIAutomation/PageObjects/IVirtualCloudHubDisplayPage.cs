// Stands in for C9UIAutomation.PageObjects.IVirtualCloudHubDisplayPage, which the parts name but do not hold: written from its implementers and callers.
using DrameNix.Common.Automation;
namespace C9UIAutomation.PageObjects
{
    public interface IVirtualCloudHubDisplayPage
    {
        IVirtualCloudHubButtonPage GetButtonPage(VirtualCloudHubButtonStack buttonStack, int buttonIndex);
        IVirtualCloudHubDisplayButtonPage GetDisplayButtonPage(VirtualCloudHubButtonStack buttonStack, int buttonIndex);
        string GetNavigationButtonDescription(VirtualCloudHubNavigationButton navigationButton);
        IVirtualCloudHubButtonPage GetNavigationButtonPage(VirtualCloudHubNavigationButton navigationButton);
        void PressNavigationButton(VirtualCloudHubNavigationButton navigationButton);
    }
}
