/*
 * Models the volume-adjust row of the virtual cloud hub screen. It adds no members beyond the row
 * base and only reports its row type as VolumeAdjust.
 */
using DrameNix.Common.Automation;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public interface IVirtualCloudHubVolumeAdjustRowPage
    {
    }

    public class VirtualCloudHubVolumeAdjustRowPage : VirtualCloudHubScreenRowPageBase, IVirtualCloudHubScreenRow, IVirtualCloudHubVolumeAdjustRowPage
    {
        public VirtualCloudHubScreenRowType ScreenRowType => VirtualCloudHubScreenRowType.VolumeAdjust;

        public VirtualCloudHubVolumeAdjustRowPage(IWindowElement windowElement, IElement uiElement)
            : base(windowElement, uiElement)
        {
        }
    }
}
