/*
 * Page object for the diagnose page. Construction waits for the page root, found by automation
 * identifier with an absolute reference, and stores it as Element. Afterwards each getter waits
 * for and returns one of the three page buttons, the close button or the recording indicator, each
 * by its own identifier.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class DiagnosePageBase : PageBase
    {
        internal DiagnosePageBase(IWindowElement windowElement)
         : base(windowElement)
        {
            Element = this.WaitCreateElement<IElement>(Locate.ByAutomationId("DiagnosePage", ReferenceType.Absolute));
        }

        internal IButtonElement GetVirtualButtonBoardButton()
        {
            return this.WaitCreateElement<IButtonElement>(Locate.ByAutomationId("DiagnosePageVirtualButtonBoardButton"));
        }

        internal IButtonElement GetVirtualCloudHubButton()
        {
            return this.WaitCreateElement<IButtonElement>(Locate.ByAutomationId("DiagnosePageVirtualCloudHubButton"));
        }

        internal IButtonElement GetExitButton()
        {
            return this.WaitCreateElement<IButtonElement>(Locate.ByAutomationId("DiagnosePageExitButton"));
        }

        internal IButtonElement GetCloseButton()
        {
            // Unlike the other getters here, the close button is found by an identifier without
            // the DiagnosePage prefix.
            return this.WaitCreateElement<IButtonElement>(Locate.ByAutomationId("SimpleChildWindowCloseButton"));
        }

        internal IElement GetRecordingIndicatorElement()
        {
            return this.WaitCreateElement<IElement>(Locate.ByAutomationId("DiagnosePageRecordingIndicator"));
        }
    }
}
