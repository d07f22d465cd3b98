/*
 * Models a screen row that holds two button displays side by side. GetLeft and GetRight both call
 * the base class's GetDuoRowButtonDisplay, which finds the matching half by automation id. It
 * returns a page object whose class matches the kind of button shown there.
 */
using DrameNix.Common.Automation;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public interface IVirtualCloudHubButtonDuoRowPage
    {
        IVirtualCloudHubButtonDisplayPage GetLeft();
        IVirtualCloudHubButtonDisplayPage GetRight();
    }

    public class VirtualCloudHubButtonDuoRowPage : VirtualCloudHubScreenRowPageBase, IVirtualCloudHubScreenRow, IVirtualCloudHubButtonDuoRowPage
    {
        public VirtualCloudHubScreenRowType ScreenRowType => VirtualCloudHubScreenRowType.ButtonDuo;

        public VirtualCloudHubButtonDuoRowPage(IWindowElement windowElement, IElement uiElement)
            : base(windowElement, uiElement)
        {
        }

        public IVirtualCloudHubButtonDisplayPage GetLeft()
        {
            // true selects the left half; GetRight passes false for the right.
            return GetDuoRowButtonDisplay(true);
        }

        public IVirtualCloudHubButtonDisplayPage GetRight()
        {
            return GetDuoRowButtonDisplay(false);
        }
    }
}
