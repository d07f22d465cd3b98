/*
 * Page object for an Empty button display on the virtual cloud hub. It adds no members beyond the
 * button page base and reports its ButtonType as Empty.
 */
using DrameNix.Common.Automation;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public interface IVirtualCloudHubEmptyButtonDisplayPage
    {
    }

    public class VirtualCloudHubEmptyButtonDisplayPage : VirtualCloudHubButtonPageBase, IVirtualCloudHubButtonDisplayPage, IVirtualCloudHubEmptyButtonDisplayPage
    {
        public VirtualCloudHubButtonType ButtonType => VirtualCloudHubButtonType.Empty;

        public VirtualCloudHubEmptyButtonDisplayPage(IWindowElement windowElement, IElement uiElement) 
            : base(windowElement, uiElement)
        {
        }
    }
}
