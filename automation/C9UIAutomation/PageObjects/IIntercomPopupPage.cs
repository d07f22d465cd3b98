/*
 * Declares the contract a test drives for the intercom popup. It extends ICallWellPopupPage with
 * lookups over recent calls, a new-call search with its selected results, and an ongoing-call
 * search with a participant list. Lookups come both as full lists and as single-item finders keyed
 * by label, participant names, search text or index. NewCallSearch returns the same interface, so
 * a search can be chained straight into a result query.
 */
using System.Collections.Generic;
using DrameNix.Common.Automation;

namespace C9UIAutomation.PageObjects
{
    public interface IIntercomPopupPage : ICallWellPopupPage
    {
        /// <summary>
        /// CallType, IsOngoingCall and IsNewCall are separate members, so a caller can check the
        /// popup's mode before picking the recent-call, new-call or ongoing-call members below.
        /// </summary>
        IntercomPopupCallType CallType { get; }
        bool IsOngoingCall { get; }
        bool IsNewCall { get; }

        bool HasRecentCalls();
        List<IIntercomPopupRecentCallPage> GetRecentCallPageList();
        IIntercomPopupRecentCallPage FindRecentCallPage(string label);
        /// <summary>
        /// Takes a params array, so names can be passed as separate arguments, while the position
        /// lookup by participants takes a plain string[] and needs an explicit array.
        /// </summary>
        IIntercomPopupRecentCallPage FindRecentCallPageByParticipants(params string[] names);
        /// <summary>
        /// Positions can be asked for a page object already in hand or for a label; the signature
        /// fixes neither the base of the int nor a not-found value.
        /// </summary>
        int FindRecentCallPositionInList(IIntercomPopupRecentCallPage recentCallPage);
        int FindRecentCallPositionInList(string label);
        int FindRecentCallPositionInListByParticipants(string[] names);
        bool HasNewCallSearchResult();
        IIntercomPopupPage NewCallSearch(string text);
        List<IIntercomPopupNewCallSearchResultPage> GetNewCallSearchResultList();
        /// <summary>
        /// The parameterless overload takes no search text, while this one and the single-result
        /// getters below also take the search string.
        /// </summary>
        List<IIntercomPopupNewCallSearchResultPage> GetNewCallSearchResultList(string searchString);
        /// <summary>
        /// index selects one entry among the results for searchString, while
        /// GetNewCallFirstSearchResult takes no index.
        /// </summary>
        IIntercomPopupNewCallSearchResultPage GetNewCallSearchResultAt(string searchString, int index);
        IIntercomPopupNewCallSearchResultPage GetNewCallFirstSearchResult(string searchString);
        List<IIntercomPopupSelectedNewCallSearchResultPage> GetNewCallSelectedSearchResultList();
        IIntercomPopupSelectedNewCallSearchResultPage GetNewCallSelectedSearchResult(string searchString);
        bool IsNewCallUserSelected(string searchString);
        /// <summary>
        /// StartCall returns nothing, while OpenAddButtonPage returns an IIntercomConfirmationPage
        /// for the next step; the two enabled checks let a test assert each button's state first.
        /// </summary>
        void StartCall();
        IIntercomConfirmationPage OpenAddButtonPage();
        bool IsStartCallButtonEnabled();
        bool IsAddButtonEnabled();
        List<IIntercomPopupOngoingCallSearchResultPage> GetOngoingCallSearchResultList(string text);
        IIntercomPopupOngoingCallSearchResultPage GetOngoingCallFirstSearchResult(string text);
        IIntercomPopupOngoingCallSearchResultPage GetOngoingCallSearchResultAt(string text, int index);
        bool HasOngoingCallSearchResult();
        List<IIntercomPopupOngoingCallParticipantPage> GetOngoingCallParticipantList();
        IIntercomPopupOngoingCallParticipantPage FindOngoingCallParticipant(string name);
    }
}
