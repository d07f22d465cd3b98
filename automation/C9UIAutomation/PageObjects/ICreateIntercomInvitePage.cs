/*
 * One invite row, a user or a group according to its IntercomInviteType. Select takes a check flag
 * that defaults to true. The row can be expanded or collapsed to reach nested user rows.
 */
using DrameNix.Common.Automation;

namespace C9UIAutomation.PageObjects
{
    public interface ICreateIntercomInvitePage
    {
        bool IsFilteredOut { get; }
        IntercomInviteType Type { get; }
        string Name { get; }

        bool IsSelected();
        void Select(bool check = true);

        /// <summary>
        /// The nested user lookup has the same shape as the user-invite methods on
        /// ICreateIntercomInvitationPage, in both direct and Try forms.
        /// </summary>
        ICreateIntercomInvitePage GetIntercomUserInvitePage(string label);
        bool TryGetIntercomUserInvitePage(string label, out ICreateIntercomInvitePage intercomUserInvitePage);
        void Expand();
        void Collapse();
    }
}
