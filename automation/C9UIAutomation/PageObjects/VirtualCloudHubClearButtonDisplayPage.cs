/*
 * Page object for a Clear button display on the virtual cloud hub. It adds no members beyond the
 * button page base and reports its ButtonType as Clear.
 */
using DrameNix.Common.Automation;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public interface IVirtualCloudHubClearButtonDisplayPage
    {
    }

    public class VirtualCloudHubClearButtonDisplayPage : VirtualCloudHubButtonPageBase, IVirtualCloudHubButtonDisplayPage, IVirtualCloudHubClearButtonDisplayPage
    {
        public VirtualCloudHubButtonType ButtonType => VirtualCloudHubButtonType.Clear;

        public VirtualCloudHubClearButtonDisplayPage(IWindowElement windowElement, IElement uiElement) 
            : base(windowElement, uiElement)
        {
        }
    }
}
