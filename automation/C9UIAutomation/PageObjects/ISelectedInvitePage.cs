/*
 * Represents a selected intercom invite with its name, IntercomInviteType and member count.
 */
using DrameNix.Common.Automation;

namespace C9UIAutomation.PageObjects
{
    public interface ISelectedInvitePage
    {
        string Name { get; }
        IntercomInviteType Type { get; }
        int MemberCount { get; }
    }
}
