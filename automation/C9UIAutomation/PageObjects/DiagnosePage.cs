/*
 * Actions on the diagnose window: opening the virtual button board or virtual cloud hub, reading
 * the recording indicator's tooltip, and exiting. Each Open method clicks its button and returns a
 * page object built on the same window element.
 */
using C9UIAutomation.Elements;


namespace C9UIAutomation.PageObjects
{
    public class DiagnosePage : DiagnosePageBase, IDiagnosePage
    {
        public DiagnosePage(IWindowElement windowElement) : base(windowElement)
        {
        }

        public IVirtualButtonBoardPage OpenVirtualButtonBoardPage()
        {
            GetVirtualButtonBoardButton().Click();
            return new VirtualButtonBoardPage(WindowElement);
        }
        
        public IVirtualCloudHubPage OpenVirtualCloudHubPage()
        {
            GetVirtualCloudHubButton().Click();
            var virtualCloudHubPage = new VirtualCloudHubPage(WindowElement);
            // The cloud hub page gets focus before it is returned, unlike the button board page.
            virtualCloudHubPage.SetFocus();
            return virtualCloudHubPage;
        }

        public string RecordingIndicatorTooltip()
        {
            var recordingIndicator = GetRecordingIndicatorElement();
            // Moves to the indicator first, then reads HelpText, so the returned tooltip is taken
            // while the pointer is over it.
            recordingIndicator.MoveToElement();
            return recordingIndicator.HelpText;
        }
        
        public void Close()
        {
            GetExitButton().Click();
        }
    }
}
