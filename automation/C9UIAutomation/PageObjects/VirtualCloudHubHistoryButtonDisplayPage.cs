/*
 * Page object for a history button display on the virtual cloud hub. It adds no members beyond the
 * button page base and reports its ButtonType as HistoryButton.
 */
using DrameNix.Common.Automation;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public interface IVirtualCloudHubHistoryButtonDisplayPage
    {
    }

    public class VirtualCloudHubHistoryButtonDisplayPage : VirtualCloudHubButtonPageBase, IVirtualCloudHubButtonDisplayPage, IVirtualCloudHubHistoryButtonDisplayPage
    {
        public VirtualCloudHubButtonType ButtonType => VirtualCloudHubButtonType.HistoryButton;

        public VirtualCloudHubHistoryButtonDisplayPage(IWindowElement windowElement, IElement uiElement) 
            : base(windowElement, uiElement)
        {
        }
    }
}
