/*
 * One global search result. Flags mark it as a header or banner, as selected, and whether it can
 * be added. Type and the intercom user status classify it, and GetData returns its fields as a
 * string-to-string dictionary. Actions call, add, click or remove the result or navigate to its
 * trader button.
 */
using C9CallTypes.Intercom.Contracts.Services.UserService;
using DrameNix.Common.Automation;
using System.Collections.Generic;

namespace C9UIAutomation.PageObjects
{
    public interface IGlobalSearchResultPage : IPageBase
    {
        bool IsHeader { get; }
        bool IsBanner { get; }
        bool IsSelected { get; }
        bool CanAdd { get; }
        GlobalSearchResultType Type { get; }
        DynamicIntercomUserStatus DynamicIntercomUserStatus { get; }

        Dictionary<string, string> GetData();

        void Call();
        void Add();
        void Click();
        void Remove();
        void NavigateToTraderButton();
    }
}
