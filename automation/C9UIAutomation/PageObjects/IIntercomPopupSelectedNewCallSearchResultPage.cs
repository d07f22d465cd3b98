/*
 * Represents a user chip chosen in the intercom new-call search, with its status, contact name and
 * a Remove action.
 */
using C9CallTypes.Intercom.Contracts.Services.UserService;

namespace C9UIAutomation.PageObjects
{
    public interface IIntercomPopupSelectedNewCallSearchResultPage : IPageBase
    {
        DynamicIntercomUserStatus UserStatus { get; }
        string ContactName { get; }

        void Remove();
    }
}
