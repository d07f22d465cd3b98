/*
 * Contract shared by screen-row page objects; ScreenRowType tells which concrete row a caller
 * holds.
 */
using DrameNix.Common.Automation;

namespace C9UIAutomation.PageObjects
{
    public interface IVirtualCloudHubScreenRow
    {
        VirtualCloudHubScreenRowType ScreenRowType { get; }
    }
}
