/*
 * An intercom popup search result for a new call, with the contact name, groups and Select.
 */
namespace C9UIAutomation.PageObjects
{
    public interface IIntercomPopupNewCallSearchResultPage : IPageBase
    {
        string ContactName { get; }
        string ContactGroups { get; }
        void Select();
    }
}
