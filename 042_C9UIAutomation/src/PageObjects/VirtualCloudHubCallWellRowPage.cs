/*
 * Reads the four text fields of a call-well row on the virtual cloud hub screen: a label and three
 * info lines. Each getter asks the row base for the matching text element, which is waited for by
 * automation id. It returns that element's current Text, so every call rereads the screen instead
 * of using a cached value.
 */
using DrameNix.Common.Automation;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public interface IVirtualCloudHubCallWellRowPage
    {
        string GetLabelText();
        string GetInfoOneText();
        string GetInfoTwoText();
        string GetInfoThreeText();
    }

    public class VirtualCloudHubCallWellRowPage : VirtualCloudHubScreenRowPageBase, IVirtualCloudHubScreenRow, IVirtualCloudHubCallWellRowPage
    {
        public VirtualCloudHubScreenRowType ScreenRowType => VirtualCloudHubScreenRowType.CallWell;

        public VirtualCloudHubCallWellRowPage(IWindowElement windowElement, IElement uiElement)
            : base(windowElement, uiElement)
        {
        }

        public string GetLabelText()
        {
            return GetCallWellLabelTextElement().Text;
        }

        public string GetInfoOneText()
        {
            return GetCallWellInfoOneTextElement().Text;
        }

        public string GetInfoTwoText()
        {
            return GetCallWellInfoTwoTextElement().Text;
        }

        public string GetInfoThreeText()
        {
            return GetCallWellInfoThreeTextElement().Text;
        }
    }
}
