/*
 * Page object for a Simple button display, which exposes only a label. GetSimpleButtonLabelText
 * reads the label element provided by the button page base and returns its Text at the moment of
 * the call.
 */
using DrameNix.Common.Automation;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public interface IVirtualCloudHubSimpleButtonDisplayPage
    {
        string GetSimpleButtonLabelText();
    }

    public class VirtualCloudHubSimpleButtonDisplayPage : VirtualCloudHubButtonPageBase, IVirtualCloudHubButtonDisplayPage, IVirtualCloudHubSimpleButtonDisplayPage
    {
        public VirtualCloudHubButtonType ButtonType => VirtualCloudHubButtonType.Simple;

        public VirtualCloudHubSimpleButtonDisplayPage(IWindowElement windowElement, IElement uiElement)
            : base(windowElement, uiElement)
        {
        }

        public string GetSimpleButtonLabelText()
        {
            return GetSimpleButtonLabelTextElement().Text;
        }
    }
}
