/*
 * Contract shared by the button display pages, which lets callers tell display kinds apart by
 * ButtonType.
 */
using DrameNix.Common.Automation;

namespace C9UIAutomation.PageObjects
{
    public interface IVirtualCloudHubButtonDisplayPage
    {
        VirtualCloudHubButtonType ButtonType { get; }
    }
}
