/*
 * Models a blank row of the virtual cloud hub screen. It adds nothing to the row base except
 * reporting its row type as Blank.
 */
using DrameNix.Common.Automation;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public interface IVirtualCloudHubBlankRowPage
    {
    }

    public class VirtualCloudHubBlankRowPage : VirtualCloudHubScreenRowPageBase, IVirtualCloudHubScreenRow, IVirtualCloudHubBlankRowPage
    {
        /// <summary>
        /// Each row class returns a fixed value here, so a caller holding an
        /// IVirtualCloudHubScreenRow can branch on it.
        /// </summary>
        public VirtualCloudHubScreenRowType ScreenRowType => VirtualCloudHubScreenRowType.Blank;

        public VirtualCloudHubBlankRowPage(IWindowElement windowElement, IElement uiElement) 
            : base(windowElement, uiElement)
        {
        }
    }
}
