// Stands in for C9UIAutomation.PageObjects.IVirtualCloudHubDisplayRowPage, which the parts name but do not hold: written from its implementers and callers.
using DrameNix.Common.Automation;
namespace C9UIAutomation.PageObjects
{
    public interface IVirtualCloudHubDisplayRowPage
    {
        IVirtualCloudHubDisplayButtonPage GetDisplayButtonPage(VirtualCloudHubButtonStack buttonStack);
    }
}
