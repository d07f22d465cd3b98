/*
 * A search result offered during an ongoing intercom call, with the contact name, groups and
 * AddUser.
 */
namespace C9UIAutomation.PageObjects
{
    public interface IIntercomPopupOngoingCallSearchResultPage : IPageBase
    {
        string ContactName { get; }
        string ContactGroups { get; }
        void AddUser();
    }
}
