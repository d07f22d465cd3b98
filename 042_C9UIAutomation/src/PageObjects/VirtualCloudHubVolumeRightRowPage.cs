/*
 * Models the volume-right row of the virtual cloud hub screen. It adds no members beyond the row
 * base and only reports its row type as VolumeRight.
 */
using DrameNix.Common.Automation;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public interface IVirtualCloudHubVolumeRightRowPage
    {
    }

    public class VirtualCloudHubVolumeRightRowPage : VirtualCloudHubScreenRowPageBase, IVirtualCloudHubScreenRow, IVirtualCloudHubVolumeRightRowPage
    {
        public VirtualCloudHubScreenRowType ScreenRowType => VirtualCloudHubScreenRowType.VolumeRight;

        public VirtualCloudHubVolumeRightRowPage(IWindowElement windowElement, IElement uiElement) 
            : base(windowElement, uiElement)
        {
        }
    }
}
