/*
 * The intercom invitation builder. Search, then get user or group invite rows by label. Invite
 * leads to the confirmation page, and RemoveAll leads to its own confirmation prompt. IsBusy and
 * HasResults report the state of the search.
 */
using System.Collections.Generic;

namespace C9UIAutomation.PageObjects
{
    public interface ICreateIntercomInvitationPage
    {
        bool IsBusy();
        bool HasResults();
        ICreateIntercomInvitationPage Search(string searchTerm);
        IRemoveAllConfirmationPage RemoveAll();
        IIntercomConfirmationPage Invite();
        IIntercomConfirmationPage GetConfirmationPage();

        // Intercom User Invites
        ICreateIntercomInvitePage GetIntercomUserInvitePage(string label);
        /// <summary>
        /// The Try forms report a match through the bool and the out value; user invites and group
        /// invites are looked up separately.
        /// </summary>
        bool TryGetIntercomUserInvitePage(string label, out ICreateIntercomInvitePage intercomUserInvitePage);

        // Intercom Group Invites
        ICreateIntercomInvitePage GetIntercomGroupInvitePage(string label);
        bool TryGetIntercomGroupInvitePage(string label, out ICreateIntercomInvitePage intercomGroupInvitePage);
            
        /// <summary>
        /// Returns the chosen invites as ISelectedInvitePage rows.
        /// </summary>
        List<ISelectedInvitePage> GetSelectedList();
    }
}
