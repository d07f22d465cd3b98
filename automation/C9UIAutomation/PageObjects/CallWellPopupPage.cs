/*
 * Holds the actions shared by the call well popup variants: a dial tone popup with activity, dial
 * pad and speed dial tabs, and an intercom popup whose new call and ongoing call states offer
 * contact search, recent calls and participants. Most public actions first check that the runtime
 * type of this object implements the matching popup interface and, for intercom actions, that the
 * call state read from Status matches, throwing otherwise. Elements are looked up again through
 * the base class getters on every call, and list readers wrap each found item element in a new row
 * page sharing the same window element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DrameNix.Common.Automation;
using C9UIAutomation.Elements;
using C9UIAutomation.PageObjects.Controls;

namespace C9UIAutomation.PageObjects
{
    public abstract class CallWellPopupPage : CallWellPopupPageBase, ICallWellPopupPage
    {
        protected CallWellPopupPage(IWindowElement windowElement, IElement element) : base(windowElement, element) { }

        /// <summary>
        /// Converts the base class Type value; CallType further down does the same from Status.
        /// </summary>
        public CallWellPopupType PopupType => Type.ToCallWellPopupType();

        public void Close()
        {
            GetCloseButton().Invoke(); // because the Hide event handler is in code behind we cannot use the click method (Windows.UI.Core.CoreProcessEventsOption.ForegroundOnly is not allowed)
        }

        /// <summary>
        /// These three flags read the tab items directly and run no popup type check, so they can
        /// be queried on either variant.
        /// </summary>
        public bool IsActivityTabOpened => GetActivityTabItem().IsSelected;
        public bool IsDialPadTabOpened => GetDialPadTabItem().IsSelected;
        public bool IsSpeedDialsTabOpened => GetSpeedDialsTabItem().IsSelected;

        /// <summary>
        /// Throws if the tab item is not displayed; an already selected tab is left alone, so
        /// repeated calls do not toggle it.
        /// </summary>
        public IDialTonePopupPage OpenActivityTab()
        {
            VerifyCallWellPopup(CallWellPopupType.DialTone);
            var activitytabButton = GetActivityTabItem();
            if (!activitytabButton.Displayed)
                throw new Exception("Activity tab cannot be opened");
            if (!activitytabButton.IsSelected)
                activitytabButton.Select();
            return this as IDialTonePopupPage ?? new DialTonePopupPage(WindowElement, Element);
        }

        public IDialTonePopupPage OpenDialPadTab()
        {
            VerifyCallWellPopup(CallWellPopupType.DialTone);
            var dialpadTabButton = GetDialPadTabItem();
            if (!dialpadTabButton.Displayed)
                throw new Exception("Dialpad tab cannot be opened");
            if (!dialpadTabButton.IsSelected)
            {
                dialpadTabButton.Select();
                // Waits up to 1000 ms, polling every 100 ms, for the tab to report selected; the
                // result is ignored, so a tab that never selects does not throw here.
                Utils.IsTrueBeforeTimeOut(() => dialpadTabButton.IsSelected, 1000, 100);
            }
            return this as IDialTonePopupPage ?? new DialTonePopupPage(WindowElement, Element);
        }

        public IDialTonePopupPage DialPadEnterText(string text)
        {
            VerifyCallWellPopup(CallWellPopupType.DialTone);
            // Sets the box value directly instead of pressing keys, so unlike Dial(string) nothing
            // is checked afterwards.
            GetDigitStringTextBox().SetValue(text);
            return (IDialTonePopupPage)this;
        }

        public string GetDialPadText()
        {
            VerifyCallWellPopup(CallWellPopupType.DialTone);
            return GetDigitStringTextBox().Value;
        }

        public IDialTonePopupPage DialBackSpace()
        {
            VerifyCallWellPopup(CallWellPopupType.DialTone);
            GetDigitStringEraseButton().Click();
            return (IDialTonePopupPage)this;
        }

        /// <summary>
        /// Maps one upper-case character onto the key that produces it: digits to their own key,
        /// letters to the key that carries them on a telephone keypad (for example 'S' to 7), '*'
        /// and '#' to their keys, and '+' to a context click on zero. Any other character,
        /// including lowercase letters, spaces and dashes, throws.
        /// </summary>
        private IDialTonePopupPage Dial(char character)
        {
            switch (character)
            {
                case '1':
                    GetNumberOneButton().Click();
                    break;
                case '2':
                case 'A':
                case 'B':
                case 'C':
                    GetNumberTwoButton().Click();
                    break;
                case '3':
                case 'D':
                case 'E':
                case 'F':
                    GetNumberThreeButton().Click();
                    break;
                case '4':
                case 'G':
                case 'H':
                case 'I':
                    GetNumberFourButton().Click();
                    break;
                case '5':
                case 'J':
                case 'K':
                case 'L':
                    GetNumberFiveButton().Click();
                    break;
                case '6':
                case 'M':
                case 'N':
                case 'O':
                    GetNumberSixButton().Click();
                    break;
                case '7':
                case 'P':
                case 'Q':
                case 'R':
                case 'S':
                    GetNumberSevenButton().Click();
                    break;
                case '8':
                case 'T':
                case 'U':
                case 'V':
                    GetNumberEightButton().Click();
                    break;
                case '9':
                case 'W':
                case 'X':
                case 'Y':
                case 'Z':
                    GetNumberNineButton().Click();
                    break;
                case '*':
                    GetStarButton().Invoke(); // because of a bug in the card, we should Invoke (Windows.UI.Core.CoreProcessEventsOption.ForegroundOnly is not allowed) instead of click.
                    break;
                case '0':
                    GetNumberZeroButton().Click(); //DialPadEmulator will not put '0' character when clicked on the '0' button, which is the intention since '+' should exist after a long press on the '0' button as well.
                    break;
                // There is no separate plus key; the context click on zero is the only route to
                // '+'.
                case '+':
                    GetNumberZeroButton().ContextClick();
                    break;
                case '#':
                    GetHashTagButton().Click();
                    break;
                default:
                    throw new Exception($"the character {character} does not exist on the dial pad");
            }
            return (IDialTonePopupPage)this;
        }

        /// <summary>
        /// Presses one key at a time and checks that the text box equals everything dialed so far
        /// before moving on. With "1A" the box must read "1" and then "12"; the letter is expected
        /// as its keypad digit because the accumulated string holds that digit. Each key is
        /// pressed once and the box is polled every 500 ms for up to 5000 ms.
        /// </summary>
        public IDialTonePopupPage Dial(string text)
        {
            VerifyCallWellPopup(CallWellPopupType.DialTone);
            var dialed = "";
            // Upper-casing lets lowercase letters reach the letter cases in the switch, since only
            // capitals are listed there.
            var stringTodial = text.ToUpper();
            foreach (var character in stringTodial)
            {
                // The expected text grows before the key is pressed, so the check below waits for
                // the box to contain this key too; an empty input skips the loop and returns
                // without checking anything.
                dialed += ToDialPadCharacter(character);
                const int timeOut = 5000;
                const int pollInterval = 500;
                Dial(character);
                // On timeout the message reads the box again, so the reported dialed text is what
                // the box held at the moment of failure.
                if (!Utils.IsTrueBeforeTimeOut(() =>
                {
                    return GetDialPadText() == dialed;
                }, timeOut, pollInterval))
                    throw new Exception("Something went wrong with dialing the number. Dialed: " + GetDialPadText() + ", Expected: " + dialed + "  ");
            }
            return (IDialTonePopupPage)this;
        }

        /// <summary>
        /// Finds the letter's position in the alphabet and takes the digit at the same position, so
        /// 'A' at 0 gives '2', 'S' at 18 gives '7' and 'Z' at 25 gives '9'; characters that are not
        /// capital letters, such as '#', come back unchanged.
        /// </summary>
        private static char ToDialPadCharacter(char character)
        {
            const string letters = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
            const string digits = "22233344455566677778889999";
            var index = letters.IndexOf(character);
            return index < 0 ? character : digits[index];
        }

        public string GetDialPadExtension()
        {
            VerifyCallWellPopup(CallWellPopupType.DialTone);
            return GetSelectExtensionComboBoxList().GetSelectedItem().Name;
        }

        public IDialTonePopupPage SetDialPadExtension(string extensionLabel)
        {
            VerifyCallWellPopup(CallWellPopupType.DialTone);
            var comboBox = GetSelectExtensionComboBoxList();
            // The collapsed state is remembered so the list is closed again only if this method
            // opened it, and the IsExpanded check avoids collapsing a list that is already closed;
            // a list that was open beforehand is left open.
            var collapsed = comboBox.IsCollapsed;
            if (collapsed)
                comboBox.Expand();
            // Throws with the requested label when no item of that name can be selected.
            if (!comboBox.TrySelectItemByName(extensionLabel))
                throw new Exception($"Could not identify the extension {extensionLabel} in the combobox list.");
            if (collapsed && comboBox.IsExpanded)
                comboBox.Collapse(); 
            return (IDialTonePopupPage)this;
        }

        public IDialTonePopupPage DialPadSend()
        {
            VerifyCallWellPopup(CallWellPopupType.DialTone);
            GetSendButton().Invoke(); // because of a bug in the card, we should Invoke (Windows.UI.Core.CoreProcessEventsOption.ForegroundOnly is not allowed) instead of click.
            return (IDialTonePopupPage)this;
        }

        public IDialTonePopupPage DialPadBoxOn()
        {
            VerifyCallWellPopup(CallWellPopupType.DialTone);
            GetBoxOnButton().Invoke();// because of a bug in the card, we should Invoke (Windows.UI.Core.CoreProcessEventsOption.ForegroundOnly is not allowed) instead of click.
            return (IDialTonePopupPage)this;
        }

        public IDialTonePopupPage OpenSpeedDialsTab()
        {
            VerifyCallWellPopup(CallWellPopupType.DialTone);
            var speedDialsButton = GetSpeedDialsTabItem();
            if (!speedDialsButton.Displayed)
                throw new Exception("Speed dials tab cannot be opened");
            if (!speedDialsButton.IsSelected)
                speedDialsButton.Select();
            return this as IDialTonePopupPage ?? new DialTonePopupPage(WindowElement, Element);
        }

        /// <summary>
        /// Wraps every item of the speed dials list in a contact page, in list order; unlike
        /// SearchSpeedDials it does not require the speed dials tab to be open.
        /// </summary>
        public List<IDialTonePopupSpeedDialContactPage> GetSpeedDialContactPageList()
        {
            VerifyCallWellPopup(CallWellPopupType.DialTone);
            var speedDialsList = GetSpeedDialsContactList().GetItems();
            var speedDialsContactPageList = new List<IDialTonePopupSpeedDialContactPage>();
            foreach (var speedDealsContact in speedDialsList)
                speedDialsContactPageList.Add(GetSpeedDialContactPage(speedDealsContact));
            return speedDialsContactPageList;
        }

        public List<IDialTonePopupSpeedDialContactPage> SearchSpeedDials(string text)
        {
            VerifyCallWellPopup(CallWellPopupType.DialTone);
            if (!IsSpeedDialsTabOpened)
                throw new Exception("The speed dials tab is not opened");
            GetSpeedDialsSearchTextBox().SetValue(text);
            // The predicate is never true, so this call only waits out its 2000 ms timeout, giving
            // the view time before the list is read.
            Utils.IsTrueBeforeTimeOut(() => false, 2000, 100); //adjusted UI does not update the view when changing the text in a search box.
            return GetSpeedDialContactPageList();
        }

        public bool HasSpeedDialsContacts()
        {
            VerifyCallWellPopup(CallWellPopupType.DialTone);
            if (!IsSpeedDialsTabOpened)
                throw new Exception("The speed dials tab is not opened");
            // Throws instead of returning false when the speed dials tab is closed.
            return TryGetSpeedDialsContact();
        }


        /// <summary>
        /// Runs no popup type check and does not open the activity tab; AddActiveCallToConference
        /// opens it before reading this list.
        /// </summary>
        public List<IActiveCallRowPage> GetActiveCallsList()
        {
            var rowList = new List<IActiveCallRowPage>();
            foreach (var element in ActivityCallList().GetItems())
                rowList.Add(GetActiveCallRow(element));
            return rowList;
        }

        private IActiveCallRowPage GetActiveCallRow(IElement element)
        {
            return new ActiveCallRowPage(WindowElement, element);
        }

        public void AddActiveCallToConference(Func<IActiveCallRowPage, bool> predicate)
        {
            if (!IsActivityTabOpened)
                OpenActivityTab();
            // FirstOrDefault gives null when no row matches the predicate, and calling
            // AddToConference on that null then throws a NullReferenceException.
            GetActiveCallsList().FirstOrDefault(predicate).AddToConference();
        }

        /// <summary>
        /// The call state comes from the base class Status; IsOngoingCall and IsNewCall each
        /// compare it with one state, so both are false for any other state.
        /// </summary>
        public IntercomPopupCallType CallType => Status.ToIntercomPopupCallType();
        
        public bool IsOngoingCall => CallType == IntercomPopupCallType.OngoingCall;

        public bool IsNewCall => CallType == IntercomPopupCallType.NewCall;

        public bool HasRecentCalls()
        {
            VerifyCallWellPopup(CallWellPopupType.Intercom, IntercomPopupCallType.NewCall);
            return HasRecentCallElement();
        }

        public List<IIntercomPopupRecentCallPage> GetRecentCallPageList()
        {
            VerifyCallWellPopup(CallWellPopupType.Intercom, IntercomPopupCallType.NewCall);
            var callWellPopupRecentCallsList = GetRecentCallList().GetItems();
            return callWellPopupRecentCallsList.Select(GetRecentCallPage).ToList();
        }

        public IIntercomPopupRecentCallPage FindRecentCallPage(string label)
        {
            // Group calls are skipped and the first exact label match is returned, or null when
            // none matches.
            return GetRecentCallPageList().FirstOrDefault(recentCallPage => !recentCallPage.IsGroupCall() && recentCallPage.Label == label);
        }

        public IIntercomPopupRecentCallPage FindRecentCallPageByParticipants(params string[] names)
        {
            // Matches on group users only, so any entry for which HasAllGroupCallUsers is true
            // qualifies; returns null when none does.
            return GetRecentCallPageList().FirstOrDefault(recentCallPage => recentCallPage.HasAllGroupCallUsers(names));
        }

        /// <summary>
        /// Returns the zero-based index of the first non-group entry with this label, or -1 from
        /// List.FindIndex when none matches; the list is read again on each call.
        /// </summary>
        public int FindRecentCallPositionInList(string label)
        {
            return GetRecentCallPageList().FindIndex(recentCallPage => !recentCallPage.IsGroupCall() && recentCallPage.Label == label);
        }

        public int FindRecentCallPositionInListByParticipants(string[] names)
        {
            return GetRecentCallPageList().FindIndex(recentCallPage => recentCallPage.HasAllGroupCallUsers(names));
        }

        /// <summary>
        /// Goes by the page's label alone and group entries are skipped, so a group call page
        /// yields the index of another entry with that label or -1.
        /// </summary>
        public int FindRecentCallPositionInList(IIntercomPopupRecentCallPage recentCallPage)
        {
            return FindRecentCallPositionInList(recentCallPage.Label);
        }

        private IIntercomPopupRecentCallPage GetRecentCallPage(IElement element)
        {
            return new IntercomPopupRecentCallPage(WindowElement, element);
        }

        public bool HasNewCallSearchResult()
        {
            VerifyCallWellPopup(CallWellPopupType.Intercom, IntercomPopupCallType.NewCall);
            return GetChippedSearchControlPage().HasSearchResult();
        }

        public IIntercomPopupPage NewCallSearch(string text)
        {
            VerifyCallWellPopup(CallWellPopupType.Intercom, IntercomPopupCallType.NewCall);
            GetChippedSearchControlPage().Search(text);
            return this as IIntercomPopupPage ?? new IntercomPopupPage(WindowElement, Element);
        }

        public List<IIntercomPopupNewCallSearchResultPage> GetNewCallSearchResultList()
        {
            VerifyCallWellPopup(CallWellPopupType.Intercom, IntercomPopupCallType.NewCall);
            return GetChippedSearchControlPage().GetItemList(ElementToNewCallSearchResultPage);
        }

        public List<IIntercomPopupNewCallSearchResultPage> GetNewCallSearchResultList(string searchString)
        {
            VerifyCallWellPopup(CallWellPopupType.Intercom, IntercomPopupCallType.NewCall);
            // Runs the search and reads the results from the control that Search returns, within
            // one wrapper.
            return GetChippedSearchControlPage().Search(searchString).GetItemList(ElementToNewCallSearchResultPage);
        }

        /// <summary>
        /// ElementAt throws ArgumentOutOfRangeException when the index is past the last result;
        /// index 0 is the first result, which GetNewCallFirstSearchResult relies on.
        /// </summary>
        public IIntercomPopupNewCallSearchResultPage GetNewCallSearchResultAt(string searchString, int index)
        {
            return GetNewCallSearchResultList(searchString).ElementAt(index);
        }

        public IIntercomPopupNewCallSearchResultPage GetNewCallFirstSearchResult(string searchString)
        {
            return GetNewCallSearchResultAt(searchString, 0);
        }

        public List<IIntercomPopupSelectedNewCallSearchResultPage> GetNewCallSelectedSearchResultList()
        {
            VerifyCallWellPopup(CallWellPopupType.Intercom, IntercomPopupCallType.NewCall);
            return GetChippedSearchControlPage().GetSelectedItemList(ElementToNewCallSelectedSearchResultPage).ToList();
        }

        /// <summary>
        /// Returns the first selected chip whose contact name equals the string exactly, or null;
        /// IsNewCallUserSelected asks the same question as a bool.
        /// </summary>
        public IIntercomPopupSelectedNewCallSearchResultPage GetNewCallSelectedSearchResult(string searchString)
        {
            return GetNewCallSelectedSearchResultList().FirstOrDefault(selected => selected.ContactName == searchString);
        }

        public bool IsNewCallUserSelected(string searchString)
        {
            return GetNewCallSelectedSearchResultList().Any(selected => selected.ContactName == searchString);
        }

        public void StartCall()
        {
            VerifyCallWellPopup(CallWellPopupType.Intercom, IntercomPopupCallType.NewCall);
            GetStartCallButton().Invoke(); // because of a bug in the card, we should Invoke (Windows.UI.Core.CoreProcessEventsOption.ForegroundOnly is not allowed) instead of click.
        }

        public IIntercomConfirmationPage OpenAddButtonPage()
        {
            VerifyCallWellPopup(CallWellPopupType.Intercom, IntercomPopupCallType.NewCall);
            GetAddButtonButton().Invoke(); // because of a bug in the card, we should Invoke (Windows.UI.Core.CoreProcessEventsOption.ForegroundOnly is not allowed) instead of click.
            // The confirmation page is built on the window element alone, not on this popup's
            // element.
            return new IntercomConfirmationPage(WindowElement);
        }

        /// <summary>
        /// Reads the enabled state of the start button without pressing it.
        /// </summary>
        public bool IsStartCallButtonEnabled()
        {
            VerifyCallWellPopup(CallWellPopupType.Intercom, IntercomPopupCallType.NewCall);
            return GetStartCallButton().Enabled;
        }

        public bool IsAddButtonEnabled()
        {
            VerifyCallWellPopup(CallWellPopupType.Intercom, IntercomPopupCallType.NewCall);
            return GetAddButtonButton().Enabled;
        }

        /// <summary>
        /// A new wrapper is built around a freshly located element on every call, so this page
        /// keeps no search control state between calls.
        /// </summary>
        private ChippedSearchControl<IIntercomPopupSelectedNewCallSearchResultPage, IIntercomPopupNewCallSearchResultPage> GetChippedSearchControlPage()
        {
            return new ChippedSearchControl<IIntercomPopupSelectedNewCallSearchResultPage, IIntercomPopupNewCallSearchResultPage>(WindowElement, GetChippedSearchControlElement());
        }

        private IIntercomPopupNewCallSearchResultPage ElementToNewCallSearchResultPage(IElement element)
        {
            return new IntercomPopupNewCallSearchResultPage(WindowElement, element);
        }

        private IIntercomPopupSelectedNewCallSearchResultPage ElementToNewCallSelectedSearchResultPage(IElement element)
        {
            return new IntercomPopupSelectedNewCallSearchResultPage(WindowElement, element);
        }

        public bool HasOngoingCallSearchResult()
        {
            VerifyCallWellPopup(CallWellPopupType.Intercom, IntercomPopupCallType.OngoingCall);
            return GetSearchControlPage().HasSearchResult();
        }

        public List<IIntercomPopupOngoingCallSearchResultPage> GetOngoingCallSearchResultList(string searchString)
        {
            VerifyCallWellPopup(CallWellPopupType.Intercom, IntercomPopupCallType.OngoingCall);
            var searchControl = GetSearchControlPage();
            // The return value of Search is ignored here and the items are read from the same
            // wrapper after searching.
            searchControl.Search(searchString);
            return searchControl.GetItemList(ElementToOngoingCallSearchResultPage);
        }

        public IIntercomPopupOngoingCallSearchResultPage GetOngoingCallSearchResultAt(string searchString, int index)
        {
            return GetOngoingCallSearchResultList(searchString).ElementAt(index);
        }

        public IIntercomPopupOngoingCallSearchResultPage GetOngoingCallFirstSearchResult(string searchString)
        {
            return GetOngoingCallSearchResultAt(searchString, 0);
        }

        private SearchControl<IIntercomPopupOngoingCallSearchResultPage> GetSearchControlPage()
        {
            return new SearchControl<IIntercomPopupOngoingCallSearchResultPage>(WindowElement, GetSearchControlElement());
        }

        private IIntercomPopupOngoingCallSearchResultPage ElementToOngoingCallSearchResultPage(IElement element)
        {
            return new IntercomPopupOngoingCallSearchResultPage(WindowElement, element);
        }

        public List<IIntercomPopupOngoingCallParticipantPage> GetOngoingCallParticipantList()
        {
            VerifyCallWellPopup(CallWellPopupType.Intercom, IntercomPopupCallType.OngoingCall);
            // The base qualifier is needed because this method hides the base member of the same
            // name; without it the call would resolve to this method again. The interface type
            // argument on ToList gives the declared list element type.
            return base.GetOngoingCallParticipantList().GetItems().Select(element => new IntercomPopupOngoingCallParticipantPage(WindowElement, element)).ToList<IIntercomPopupOngoingCallParticipantPage>();
        }

        public IIntercomPopupOngoingCallParticipantPage FindOngoingCallParticipant(string name)
        {
            // First participant whose name matches exactly, or null.
            return GetOngoingCallParticipantList().FirstOrDefault(participant => participant.Name == name);
        }

        /// <summary>
        /// Checks the popup kind first, then compares the current call state; the message shows
        /// both states.
        /// </summary>
        private void VerifyCallWellPopup(CallWellPopupType popupType, IntercomPopupCallType callType)
        {
            VerifyCallWellPopup(popupType);
            if (CallType != callType)
                throw new Exception($"The CallWell Popup state {CallType} is not the expected {callType}");
        }

        /// <summary>
        /// Decides by runtime type: an intercom request needs this to implement IIntercomPopupPage,
        /// a dial tone request IDialTonePopupPage, and any other popup type value passes without a
        /// check.
        /// </summary>
        private void VerifyCallWellPopup(CallWellPopupType popupType)
        {
            if ((popupType == CallWellPopupType.Intercom && !(this is IIntercomPopupPage)) ||
                (popupType == CallWellPopupType.DialTone && !(this is IDialTonePopupPage)))
                throw new Exception($"The Call Well Popup {GetType()} is not the expected {popupType} ");
        }
    }
}
