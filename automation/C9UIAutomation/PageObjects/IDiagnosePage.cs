/*
 * A diagnostics page that opens the virtual button board page and the virtual cloud hub page and
 * reads the recording indicator tooltip.
 */
namespace C9UIAutomation.PageObjects
{
    public interface IDiagnosePage
    {
        IVirtualButtonBoardPage OpenVirtualButtonBoardPage();
        IVirtualCloudHubPage OpenVirtualCloudHubPage();
        string RecordingIndicatorTooltip();
        void Close();
    }
}
