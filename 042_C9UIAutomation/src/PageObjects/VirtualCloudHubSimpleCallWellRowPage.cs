/*
 * Page object for a SimpleCallWell screen row, which holds a single line of text.
 * GetSimpleCallWellText gets that text element through the row base, which waits for it by
 * automation id, and returns its current Text.
 */
using DrameNix.Common.Automation;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public interface IVirtualCloudHubSimpleCallWellRowPage
    {
        string GetSimpleCallWellText();
    }

    public class VirtualCloudHubSimpleCallWellRowPage : VirtualCloudHubScreenRowPageBase, IVirtualCloudHubScreenRow, IVirtualCloudHubSimpleCallWellRowPage
    {
        public VirtualCloudHubScreenRowType ScreenRowType => VirtualCloudHubScreenRowType.SimpleCallWell;

        public VirtualCloudHubSimpleCallWellRowPage(IWindowElement windowElement, IElement uiElement)
            : base(windowElement, uiElement)
        {
        }

        public string GetSimpleCallWellText()
        {
            return GetSimpleCallWellTextElement().Text;
        }
    }
}
