/*
 * Models one entry of the intercom popup's recent-call list: its label, contact and user count,
 * group-call expansion with a user list, and Call and Add actions, each paired with an enabled
 * check.
 */
using System.Collections.Generic;

namespace C9UIAutomation.PageObjects
{
    public interface IIntercomPopupRecentCallPage
    {
        string Label { get; }
        string ContactName { get; }
        int UserCount { get; }
        string GroupCallHeader { get; }

        string GetStartTime();
        string GetContactName();
        bool IsGroupCall();
        void Expand();
        List<IntercomUser> GetUsersList();
        bool HasAllGroupCallUsers(string[] names);

        bool IsCallButtonEnabled();
        void Call();

        bool IsAddButtonEnabled();
        void Add();
    }
}
