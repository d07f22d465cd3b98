/*
 * Page objects that drive an intercom popup, a device call well and an add-or-edit-contact form
 * through UI automation elements. Each class wraps a window element plus a root element and
 * reaches child controls through getters inherited from its base page. They read a child's Text or
 * ItemStatus and turn strings into enums with conversion extensions, and they act by clicking or
 * invoking controls. DeviceCallWellPage reads its own ItemStatus to tell an idle well from an
 * ongoing call, checks that before most actions, and hands the action to a content page it builds
 * anew on each call. No property or method in these classes stores a looked-up element between
 * calls, so every read queries the live UI again.
 */
using C9CallTypes.Intercom.Contracts.Services.UserService;
using DrameNix.Common.Components.Core;
using C9UIAutomation.Elements;
using C9UIAutomation.PageObjects.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using C9CallTypes.Intercom.Contracts;
using DrameNix.Common.Automation;

namespace C9UIAutomation.PageObjects
{
    /// <summary>
    /// Wraps one entry already picked in the new-call search of the intercom popup, exposing its
    /// status, its name and a way to drop it.
    /// </summary>
    public class IntercomPopupSelectedNewCallSearchResultPage : IntercomPopupSelectedNewCallSearchResultPageBase, IIntercomPopupSelectedNewCallSearchResultPage
    {
        /// <summary>
        /// The base's Status value is converted on every read, so the result reflects the entry as
        /// currently shown.
        /// </summary>
        public DynamicIntercomUserStatus UserStatus => Status.ToDynamicIntercomUserStatus();

        public string ContactName => GetContactNameText().Text;

        internal IntercomPopupSelectedNewCallSearchResultPage(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }

        /// <summary>
        /// Clicks the entry's own remove button; the entry's root element is expected to disappear
        /// afterwards, so this page should not be reused.
        /// </summary>
        public void Remove()
        {
            GetRemoveButton().Click();
        }
    }

    /// <summary>
    /// Wraps one participant row of an ongoing intercom call, where online presence and call
    /// connection are two separate strings on the row.
    /// </summary>
    public class IntercomPopupOngoingCallParticipantPage : IntercomPopupOngoingCallParticipantPageBase, IIntercomPopupOngoingCallParticipantPage
    {
        /// <summary>
        /// Presence and connection come from different base strings and convert to different enums,
        /// so a participant can be online yet not connected.
        /// </summary>
        public DynamicIntercomUserStatus OnlineStatus => UserStatusString.ToDynamicIntercomUserStatus();
        public DynamicIntercomConnectionStatus CallStatus => CallStatusString.ToDynamicIntercomConnectionStatus();
        public string Name => GetContactNameText().Text;


        public IntercomPopupOngoingCallParticipantPage(IWindowElement windowElement, IElement element)
            : base(windowElement, element)
        {
        }

        public void Remove()
        {
            GetRemoveButton().Click();
        }
    }



    /// <summary>
    /// Wraps one search result offered while a call is ongoing, from which a user can be added to
    /// that call.
    /// </summary>
    public class IntercomPopupOngoingCallSearchResultPage : IntercomPopupOngoingCallSearchResultPageBase, IIntercomPopupOngoingCallSearchResultPage
    {

        public string ContactName => GetContactNameText().Text;

        public string ContactGroups => GetContactGroupsText().Text;

        internal IntercomPopupOngoingCallSearchResultPage(IWindowElement windowElement, IElement element)
            : base(windowElement, element)
        {
        }



        /// <summary>
        /// Clicks the add button on this result row only; it does not wait for the user to join.
        /// </summary>
        public void AddUser()
        {
            GetAddUserToOngoingCallButton().Click();
        }
    }

    /// <summary>
    /// Adds nothing to CallWellPopupPage except the interface. The internal constructor means
    /// instances come from inside this assembly, as GetCallWellPopupPage does.
    /// </summary>
    public class IntercomPopupPage : CallWellPopupPage, IIntercomPopupPage
    {
        internal IntercomPopupPage(IWindowElement windowElement, IElement element)
            : base(windowElement, element)
        {
        }
    }

    /// <summary>
    /// Wraps one recent-call entry, which is either a single call or a group call depending on the
    /// user count in the root element's ItemStatus.
    /// </summary>
    public class IntercomPopupRecentCallPage : IntercomPopupRecentCallPageBase, IIntercomPopupRecentCallPage
    {
        /// <summary>
        /// Label branches before reading, because GetContactName throws for a group call; a group
        /// entry shows its header instead.
        /// </summary>
        public string Label => IsGroupCall() ? GroupCallHeader : ContactName;
        public string ContactName => GetContactName();

        /// <summary>
        /// ItemStatus must hold an integer string, e.g. "3" gives 3; any non-numeric value makes
        /// int.Parse throw.
        /// </summary>
        public int UserCount => int.Parse(Element.ItemStatus);

        public string GroupCallHeader => GetGroupCallHeaderText().Text;


        internal IntercomPopupRecentCallPage(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }

        public string GetStartTime()
        {
            return GetStartTimeText().Text;
        }
        
        public string GetContactName()
        {
            // A group entry has no single contact name, so asking for one is treated as a test
            // error.
            if (IsGroupCall()) throw new Exception("the recent call is a group call");

            return GetContactNameText().Text;
        }

        public bool IsGroupCall()
        {
            // A count of 1 (or 0) means a single call; 2 or more means a group call.
            return UserCount > 1;
        }

        public void Expand()
        {
            // Only group entries have an expander; calling this on a single call throws instead of
            // looking for a missing control.
            if (!IsGroupCall()) throw new Exception("the recent call is not a group call");

            var expanderElement = GetExpander();
            expanderElement.Expand();
        }

        /// <summary>
        /// A single call yields a one-item list built from the entry's root element. For a group
        /// call the expander is opened if needed, because the user items are read from the expanded
        /// list. It is then closed again only if it was collapsed before, leaving the UI as it was
        /// found.
        /// </summary>
        public List<IntercomUser> GetUsersList()
        {
            if (!IsGroupCall())
            {
                return new List<IntercomUser> { GetIntercomUser(Element) };
            }

            var expanderElement = GetExpander();
            var isCollapsed = expanderElement.IsCollapsed;
            if (isCollapsed)
            {
                expanderElement.Expand();
            }

            var usersList = GetUserElementList().GetItems().Select(GetIntercomUser).ToList();

            if (isCollapsed)
            {
                expanderElement.Collapse();
            }

            return usersList;
        }

        /// <summary>
        /// True only when the group's users match the given names exactly by count and by
        /// membership, using case-sensitive string equality. Duplicates are not checked one to one:
        /// names ["A","A"] against users ["A","B"] pass the count test (2 = 2) and both "A" are
        /// found, so the result is true.
        /// </summary>
        public bool HasAllGroupCallUsers(string[] names)
        {
            if (!IsGroupCall())
            {
                return false;
            }

            var usersList = GetUsersList().Select(user => user.Name).ToList();

            if (names.Length != usersList.Count) //names should be equal to all users
            {
                return false;
            }

            foreach (var name in names)
            {
                if (!usersList.Contains(name))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Reads the button's current Enabled state without waiting for it to change.
        /// </summary>
        public bool IsCallButtonEnabled()
        {
            return GetCallButton().Enabled;
        }

        public void Call()
        {
            GetCallButton().Click();
        }

        public bool IsAddButtonEnabled()
        {
            return GetAddButton().Enabled;
        }

        /// <summary>
        /// Clicks the add button regardless of its enabled state; check IsAddButtonEnabled first if
        /// that matters.
        /// </summary>
        public void Add()
        {
            GetAddButton().Click();
        }

        /// <summary>
        /// Reads a user's name and status through a fresh IntercomUserPageBase rooted at the given
        /// element; the status comes from the status element's ItemStatus.
        /// </summary>
        private IntercomUser GetIntercomUser(IElement element)
        {
            var pageBase = new IntercomUserPageBase(WindowElement, element);
            return new IntercomUser(pageBase.GetContactNameText().Text, pageBase.GetStatusElement().ItemStatus.ToDynamicIntercomUserStatus());
        }
    }

    /// <summary>
    /// Immutable snapshot of one user's name and status, taken at read time; it does not follow
    /// later UI changes.
    /// </summary>
    public class IntercomUser
    {
        public string Name { get; }
        public DynamicIntercomUserStatus Status { get; }

        public IntercomUser(string name, DynamicIntercomUserStatus status)
        {
            Name = name;
            Status = status;
        }
    }

    public class DeviceCallWellPage : DeviceCallWellPageBase, IDeviceCallWellPage
    {
        public DeviceCallWellPage(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }

        /// <summary>
        /// When idle the result is Idle without touching the content element; otherwise the content
        /// type string is read and converted.
        /// </summary>
        public CallWellType Type => !IsIdle ? GetCallWellContentPageBase(GetCallWellContentElement()).Type.ToCallWellContentType() : CallWellType.Idle;
        /// <summary>
        /// An idle well has no content page, so Label is an empty string rather than a lookup.
        /// </summary>
        public string Label => !IsIdle ? GetCallWellContentPage().Label : string.Empty;

        /// <summary>
        /// ItemStatus holds whether a call is ongoing, parsed case-insensitively as a bool: "True"
        /// means not idle and "False" means idle. Any other value, including empty, throws, so
        /// every guard that reads IsIdle fails on a malformed status.
        /// </summary>
        public bool IsIdle
        {
            get
            {
                if (bool.TryParse(ItemStatus, out var isOngoingCall))
                {
                    return !isOngoingCall;
                }

                throw new Exception($"DeviceCallWell does not have the correct ItemStatus attribute: {ItemStatus}");
            }
        }

        public bool IsCallMuted
        {
            get
            {
                if (IsIdle) throw new Exception("No ongoing call");

                return GetCallWellContentPage().IsCallMuted;
            }
        }

        /// <summary>
        /// Exact case-sensitive match against "Conference"; any other value, including "Transfer",
        /// gives false.
        /// </summary>
        public bool IsConferenceHold
        {
            get
            {
                if (IsIdle) throw new Exception("No ongoing call");

                return GetCallWellContentPage().ConferenceOrTransfer == "Conference";
            }
        }

        /// <summary>
        /// Same comparison as IsConferenceHold but against "Transfer", so at most one of the two
        /// holds is true at a time.
        /// </summary>
        public bool IsTransferHold
        {
            get
            {
                if (IsIdle) throw new Exception("No ongoing call");

                return GetCallWellContentPage().ConferenceOrTransfer == "Transfer";
            }
        }

        /// <summary>
        /// The &amp;&amp; short-circuits, so Displayed is read only when the popup element was
        /// found; a missing popup counts as closed.
        /// </summary>
        public bool IsPopupOpened => TryGetCallWellPopupPageElement(out var popupPageElement) && popupPageElement.Displayed;

        /// <summary>
        /// The popup element is looked up twice, once to read its type and once to build the page.
        /// Only the DialTone and Intercom types produce a page; any other type throws.
        /// </summary>
        public ICallWellPopupPage GetCallWellPopupPage()
        {
            switch (GetCallWellPopupPageBase(GetCallWellPopupPageElement()).Type.ToCallWellPopupType())
            {
                case CallWellPopupType.DialTone:
                    return new DialTonePopupPage(WindowElement, GetCallWellPopupPageElement());

                case CallWellPopupType.Intercom:
                    return new IntercomPopupPage(WindowElement, GetCallWellPopupPageElement());

                default:
                    throw new Exception("Call Well not recognized");
            }
        }

        /// <summary>
        /// Throws rather than returning null when the open popup is a different kind, e.g. the
        /// dial-tone popup.
        /// </summary>
        public IIntercomPopupPage GetIntercomPopupPage()
        {
            if (GetCallWellPopupPage() is IIntercomPopupPage page)
            {
                return page;
            }

            throw new Exception("Intercom popup page not found");
        }

        public IDialTonePopupPage GetDialTonePopupPage()
        {
            if (GetCallWellPopupPage() is IDialTonePopupPage page)
            {
                return page;
            }

            throw new Exception("Dial tone popup page not found");
        }

        /// <summary>
        /// Clicks a button only when no popup is open; if one is already open it is returned as is,
        /// and GetIntercomPopupPage throws if it is not an intercom popup. An idle well uses the
        /// idle layout's button, and an active call uses the content page's button.
        /// </summary>
        public IIntercomPopupPage OpenIntercomPopupPage()
        {
            if (!IsPopupOpened)
            {
                if (IsIdle)
                {
                    GetIdleCallWellPageBase().GetIntercomPopupButton().Click();
                }
                else
                {
                    var page = GetCallWellContentPage();

                    // The marker interface is checked before the cast because only some content
                    // page kinds carry this button; the cast to CallWellContentPageBase is what
                    // exposes the button getter.
                    if (!(page is ICallWellHasIntercomPopupButton)) throw new Exception("Call well content does not have an intercom popup button");

                    ((CallWellContentPageBase)page).GetIntercomPopupButton().Click();
                }
            }

            return GetIntercomPopupPage();
        }

        /// <summary>
        /// Mirrors OpenIntercomPopupPage for the dial-tone popup, with the same rule that an
        /// already open popup is reused, not reopened.
        /// </summary>
        public IDialTonePopupPage OpenDialTonePopupPage()
        {
            if (!IsPopupOpened)
            {
                if (IsIdle)
                {
                    GetIdleCallWellPageBase().GetDialTonePopupButton().Click();
                }
                else
                {
                    var page = GetCallWellContentPage();

                    // Same interface check and cast as the intercom branch, using the dial-tone
                    // marker interface.
                    if (!(page is ICallWellHasDialTonePopupButton)) throw new Exception("Call well content does not have an dial-tone popup button");

                    ((CallWellContentPageBase)page).GetDialTonePopupButton().Click();
                }
            }

            return GetDialTonePopupPage();
        }

        /// <summary>
        /// A generic CallWellContentPage is built over the current content element and asked for
        /// the specific content page, so each caller gets a fresh instance.
        /// </summary>
        public ICallWellContentPage GetCallWellContentPage()
        {
            return new CallWellContentPage(WindowElement, GetCallWellContentElement()).GetCallWellContentPage();
        }

        public int GetVolumeSliderMaximumValue()
        {
            // Slider queries are only meaningful during a call, so an idle well throws before the
            // content page is built.
            if (IsIdle) throw new Exception("No ongoing call");

            return GetCallWellContentPage().GetVolumeSliderMaximumValue();
        }

        public int GetVolumeSliderMinimumValue()
        {
            if (IsIdle) throw new Exception("No ongoing call");

            return GetCallWellContentPage().GetVolumeSliderMinimumValue();
        }

        public int GetVolumeSliderValue()
        {
            if (IsIdle) throw new Exception("No ongoing call");

            return GetCallWellContentPage().GetVolumeSliderValue();
        }
        
        /// <summary>
        /// Sets the volume through the UiAutomation slider control type, after the same idle check
        /// as the getters.
        /// </summary>
        public void SetVolumeSliderValue(int value)
        {
            if (IsIdle) throw new Exception("No ongoing call");

            GetCallWellContentPage().SetVolumeSliderValue(value, SliderControlType.UiAutomation);
        }

        public void MuteCall()
        {
            // Refuses to act on an idle well; the message names the action that could not be done.
            if (IsIdle) throw new Exception("No call to mute");

            GetCallWellContentPage().MuteCall();
        }

        public void UnmuteCall()
        {
            if (IsIdle) throw new Exception("No call to unmute");

            GetCallWellContentPage().UnmuteCall();
        }

        /// <summary>
        /// Unlike the other actions, this one does not fail on the first idle reading. It polls
        /// !IsIdle with a 5000 ms timeout and a 100 ms interval and throws only if the call never
        /// appears in time, which covers a call that is still being set up.
        /// </summary>
        public void HoldCall()
        {
            const int timeoutInMs = 5000;
            const int intervalInMs = 100;

            if(!Utils.IsTrueBeforeTimeOut(
                () => !IsIdle
                , timeoutInMs,
                intervalInMs))
                throw new Exception("No call to hold");


            GetCallWellContentPage().HoldCall();
        }

        public void ResumeFromTransferOrConferenceHold()
        {
            if (IsIdle) throw new Exception("No call to resume");

            GetCallWellContentPage().ResumeFromTransferOrConferenceHold();
        }

        public void HoldForConference()
        {
            if (IsIdle) throw new Exception("No call to hold for conference");

            GetCallWellContentPage().HoldForConference();
        }

        public void HoldForTransfer()
        {
            if (IsIdle) throw new Exception("No call to hold for transfer");

            GetCallWellContentPage().HoldForTransfer();
        }

        public void ShowLegList()
        {
            // Leg operations only apply to a conference or a recent conference. Type is read twice
            // here and each read queries the UI again.
            if (Type != CallWellType.Conference && Type != CallWellType.RecentConference)
                throw new Exception("This is not a conference.");

            GetCallWellContentPage().ShowLegList();
        }

        public void HideLegList()
        {
            if (Type != CallWellType.Conference && Type != CallWellType.RecentConference)
                throw new Exception("This is not a conference.");

            GetCallWellContentPage().HideLegList();
        }

        public void MuteLeg1()
        {
            if (Type != CallWellType.Conference && Type != CallWellType.RecentConference)
                throw new Exception("This is not a conference.");

            GetCallWellContentPage().MuteLeg1();
        }

        public void UnMuteLeg1()
        {
            if (Type != CallWellType.Conference && Type != CallWellType.RecentConference)
                throw new Exception("This is not a conference.");

            GetCallWellContentPage().UnMuteLeg1();
        }

        /// <summary>
        /// The predicate is passed to the content page unchanged, which picks the matching leg row.
        /// </summary>
        public ICallWellLegRowPage GetConferenceLegRow(Func<ICallWellLegRowPage, bool> predicate)
        {
            if (Type != CallWellType.Conference && Type != CallWellType.RecentConference)
                throw new Exception("This is not a conference.");

            return GetCallWellContentPage().GetConferenceLegRow(predicate);
        }

        /// <summary>
        /// No idle check here, so the content page is built from whatever content element is
        /// present.
        /// </summary>
        public void SignalFarEnd()
        {
            GetCallWellContentPage().SignalFarEnd();
        }

        /// <summary>
        /// Checks the well is not idle first, then releases the call through the content page.
        /// </summary>
        public void ReleaseCall()
        {
            if (IsIdle) throw new Exception("No call to release");

            GetCallWellContentPage().ReleaseCall();
        }

        /// <summary>
        /// Tries the dial-tone-or-intercom layout first and then the dial-tone-and-intercom layout,
        /// returning the first that is displayed. Returns null when neither is displayed.
        /// </summary>
        private IdleCallWellPageBase GetIdleCallWellPageBase()
        {
            var idleDialToneOrIntercomPage = GetDialToneOrIntercomCallWellPageElement();
            if (idleDialToneOrIntercomPage.Displayed)
            {
                return GetIdleCallWellPageBase(idleDialToneOrIntercomPage);
            }

            var idleDialToneAndIntercomPage = GetDialToneAndIntercomCallWellPageElement();
            if (idleDialToneAndIntercomPage.Displayed)
            {
                return GetIdleCallWellPageBase(idleDialToneAndIntercomPage);
            }

            return null;
        }
    }

    /// <summary>
    /// CDT, PBX and plain speed dial contact pages share one base and differ only in the interface
    /// they implement, so callers can ask for a specific kind.
    /// </summary>
    public class CdtSpeedDialsContactPage : DialTonePopupSpeedDialContactPage, ICdtSpeedDialContactPage
    {
        public CdtSpeedDialsContactPage(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }
    }

    public class PbxSpeedDialsContactPage : DialTonePopupSpeedDialContactPage, IPbxSpeedDialContactPage
    {
        public PbxSpeedDialsContactPage(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }
    }

    public class SpeedDialsContactPage : DialTonePopupSpeedDialContactPage, ISpeedDialContactPage
    {
        public SpeedDialsContactPage(IWindowElement windowElement, IElement rootElement) : base(windowElement, rootElement)
        {
        }
    }

    /// <summary>
    /// Drives the contact form; setters return this so calls can be chained, e.g.
    /// SetFirstName(a).SetLastName(b).Create().
    /// </summary>
    public class AddOrEditAContactPage : AddOrEditAContactPageBase, IAddOrEditAContactPage
    {
        public AddOrEditAContactPage(IWindowElement windowElement) : base(windowElement)
        {
        }

        public IAddOrEditAContactPage SetFirstName(string firstName)
        {
            // Scrolls to the top first so the name field is in view before its value is set.
            GetScrollViewer().ScrollToTop();
            GetFirstNameTextBox().SetValue(firstName);

            return this;
        }

        public bool IsFirstNameInvalid()
        {
            return !TryGetFirstNameValidationMessageText(out var validationElement);
        }

        public IAddOrEditAContactPage SetLastName(string lastName)
        {
            GetScrollViewer().ScrollToTop();
            GetLastNameTextBox().SetValue(lastName);

            return this;
        }

        public bool IsLastNameInvalid()
        {
            return !TryGetLastNameValidationMessageText(out var validationElement);
        }

        /// <summary>
        /// Builds a phone panel page for each item currently in the phone number list, in list
        /// order.
        /// </summary>
        public List<ICreateContactPhonePanelPage> GetPhoneNumberPageList()
        {
            return GetPhoneNumberPanelList().GetItems().Select(GetPhonePanelPage).ToList();
        }

        /// <summary>
        /// Throws if the add button is absent or null. After invoking it, the last panel of a
        /// freshly read list is returned.
        /// </summary>
        public ICreateContactPhonePanelPage AddPhoneNumber()
        {
            if (!TryGetAddPhoneNumberButton(out var addItemButton) || addItemButton == null)
            {
                throw new Exception("Cannot add a phone number");
            }

            addItemButton.Invoke();

            return GetPhoneNumberPanelList().GetItems().Select(GetPhonePanelPage).Last();
        }

        public IAddOrEditAContactPage SetVisibility(ContactVisibility visibility)
        {
            // The enum member's name is used as the combo box item text, so each ContactVisibility
            // name must match an item's text exactly.
            SelectComboBoxItemByName(GetVisibilityComboBox(), visibility.ToString());
            return this;
        }

        /// <summary>
        /// Scrolls to the bottom where the share search box lives, then for each name searches,
        /// drops header rows and selects the first remaining match. A name with no match throws at
        /// once, and names before it stay selected. The view is scrolled back to the top at the
        /// end.
        /// </summary>
        public IAddOrEditAContactPage ShareWith(params string[] names)
        {
            GetScrollViewer().ScrollToBottom();

            if (!TryGetShareTargetSearchBox(out var chippedSearchElement) || chippedSearchElement == null)
            {
                throw new Exception("Cannot share this contact");
            }

            var chippedSearchControl = new ChippedSearchControl<IShareTargetSelectedItemPage, IShareTargetItemPage>(WindowElement, chippedSearchElement);

            foreach (var name in names)
            {
                var list = chippedSearchControl.Search(name).GetItemList(GetShareTargetItemPage).Where(page => !page.IsHeader()).ToList();

                if (!list.Any())
                {
                    throw new Exception("The target share " + name + " was not found");
                }

                list.First().Select();
            }

            GetScrollViewer().ScrollToTop();
            return this;
        }

        /// <summary>
        /// Waits up to 10000 ms, checking every 100 ms, for the share search box to exist. The
        /// lambda's out argument assigns the captured searchElement, which is why it is declared
        /// beforehand. It then scrolls, waits again for the box to be displayed and scrolls it into
        /// view before searching. Matches are returned without selecting any, with header rows
        /// removed.
        /// </summary>
        public List<IShareTargetItemPage> GetShareWithSearchResults(string searchText)
        {
            IElement searchElement = null;

            if (!Utils.IsTrueBeforeTimeOut(() => TryGetShareTargetSearchBox(out searchElement),
                    10000,
                    100) || searchElement == null)
            {
                throw new Exception("Cannot share this contact");
            }

            GetScrollViewer().ScrollToBottom();

            if (!Utils.IsTrueBeforeTimeOut(() => searchElement.Displayed, 10000, 100))
            {
                throw new Exception("The contact share search box did not show up");
            }

            GetScrollViewer().ScrollToShowElement(searchElement);

            var chippedSearchControl = new ChippedSearchControl<IShareTargetSelectedItemPage, IShareTargetItemPage>(WindowElement, searchElement);
            return chippedSearchControl.Search(searchText).GetItemList(GetShareTargetItemPage).Where(page => !page.IsHeader()).ToList();
        }

        /// <summary>
        /// Clear All sits at the bottom of the form; the view is returned to the top afterwards so
        /// later field edits start from there.
        /// </summary>
        public void ClearAll()
        {
            GetScrollViewer().ScrollToBottom();
            GetClearAllButton().Click();
            GetScrollViewer().ScrollToTop();
        }

        /// <summary>
        /// Cancel may raise a message dialog on the window; if one is shown it is confirmed with
        /// Ok, otherwise nothing more happens.
        /// </summary>
        public void Cancel()
        {
            GetScrollViewer().ScrollToBottom();
            GetCancelButton().Click();

            var windowPage = new TraderWindowPage(WindowElement);

            if (windowPage.HasMessageDialog)
            {
                windowPage.GetMessageDialogPage().Ok();
            }
        }

        public bool IsCreateEnabled()
        {
            return GetCreateButton().Enabled;
        }

        /// <summary>
        /// Scrolls to the bottom so the Create button is in view, then clicks it without checking
        /// IsCreateEnabled.
        /// </summary>
        public void Create()
        {
            GetScrollViewer().ScrollToBottom();
            GetCreateButton().Click();
        }

        /// <summary>
        /// Factory used as a method group when mapping list items to phone panel pages.
        /// </summary>
        private ICreateContactPhonePanelPage GetPhonePanelPage(IElement element)
        {
            return new CreateContactPhonePanelPage(WindowElement, element);
        }

        /// <summary>
        /// Factory passed to GetItemList so search results come back as share target item pages.
        /// </summary>
        private IShareTargetItemPage GetShareTargetItemPage(IElement element)
        {
            return new ShareTargetItemPage(WindowElement, element);
        }

        private IShareTargetSelectedItemPage GetShareTargetSelectedItemPage(IElement element)
        {
            return new ShareTargetSelectedItemPage(WindowElement, element);
        }
    }

    public class ShareTargetItemPage : ShareTargetItemPageBase, IShareTargetItemPage
    {
        public ShareTargetItemPage(IWindowElement windowElement, IElement element)
            : base(windowElement, element)
        {
        }

        public string GetName()
        {
            return GetNameText().Text;
        }

        /// <summary>
        /// The name element's ItemStatus says whether the row is selectable, e.g. "False" marks a
        /// header row. bool.Parse throws on any other text.
        /// </summary>
        public bool IsHeader()
        {
            return !bool.Parse(IsSelectableText);
        }

        /// <summary>
        /// Clicks the list box item that is this page's own root element.
        /// </summary>
        public void Select()
        {
            GetListBoxItemElement().Click();
        }
    }

    public class ShareTargetItemPageBase : PageBase
    {
        public ShareTargetItemPageBase(IWindowElement windowElement, IElement element)
            : base(windowElement, element)
        {
        }

        /// <summary>
        /// The selectable flag is stored in the ItemStatus of the name text, not of the row itself.
        /// </summary>
        internal string IsSelectableText => GetNameText().ItemStatus;

        /// <summary>
        /// Wraps the page's root element itself as a list box item instead of searching below it.
        /// </summary>
        internal IListBoxItemElement GetListBoxItemElement()
        {
            return CreateElement<IListBoxItemElement>(Elements.Locate.ByElement(Element));
        }

        internal ITextElement GetNameText()
        {
            return WaitCreateElement<ITextElement>(Elements.Locate.ByAutomationId("ContactsPageShareGroupsAndIndividualsResultEntry"));
        }
    }

    public class ShareTargetSelectedItemPage : ShareTargetSelectedItemPageBase, IShareTargetSelectedItemPage
    {
        public ShareTargetSelectedItemPage(IWindowElement windowElement, IElement element)
            : base(windowElement, element)
        {
        }

        public string GetName()
        {
            return GetNameText().Text;
        }

        public void Remove()
        {
            GetRemoveButton().Click();
        }
    }

    /// <summary>
    /// Locates a selected share target chip's name and remove button by automation id, waiting for
    /// each to appear.
    /// </summary>
    public class ShareTargetSelectedItemPageBase : PageBase
    {
        public ShareTargetSelectedItemPageBase(IWindowElement windowElement, IElement element)
            : base(windowElement, element)
        {
        }

        internal ITextElement GetNameText()
        {
            return WaitCreateElement<ITextElement>(Elements.Locate.ByAutomationId("ContactsPageShareGroupsAndIndividualsChipName"));
        }

        internal IButtonElement GetRemoveButton()
        {
            return WaitCreateElement<IButtonElement>(Elements.Locate.ByAutomationId("ContactsPageShareGroupsAndIndividualsChipRemoveButton"));
        }
    }

    public class AddOrEditAContactPhonePage : AddOrEditAContactPhonePageBase, IAddOrEditAContactPhonePage
    {
        public AddOrEditAContactPhonePage(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }

        public string GetPhoneNumber()
        {
            return GetPhoneNumberText().Text;
        }

        public PhoneNumberType GetPhoneType()
        {
            return GetPhoneTypeText().Text.ToPhoneNumberType();
        }

        /// <summary>
        /// Returns true when there is no default radio button, when it is null, or when it is
        /// selected. A row without the radio therefore counts as the default.
        /// </summary>
        public bool IsDefault()
        {
            return !TryGetIsDefaultRadioButton(out var radioButton) || radioButton == null || radioButton.IsSelected;
        }


        public void Delete()
        {
            // Throws when the delete button is absent or null, so a row that cannot be deleted
            // fails loudly.
            if (!TryGetDeleteButton(out var deleteButton) || deleteButton == null)
            {
                throw new Exception("Cannot delete this phone number");
            }

            deleteButton.Invoke();
        }
    }

    /// <summary>
    /// Try-getters report absence through their return value instead of waiting, so optional
    /// controls like the default radio and delete button can be probed.
    /// </summary>
    public class AddOrEditAContactPhonePageBase : PageBase
    {
        public AddOrEditAContactPhonePageBase(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }

        internal ITextElement GetPhoneNumberText()
        {
            return WaitCreateElement<ITextElement>(Elements.Locate.ByAutomationId("AddAContactPhoneNumber"));
        }

        internal ITextElement GetPhoneTypeText()
        {
            return WaitCreateElement<ITextElement>(Elements.Locate.ByAutomationId("AddAContactPhoneType"));
        }

        internal bool TryGetIsDefaultRadioButton(out IRadioButtonElement buttonElement)
        {
            return TryCreateElement<IRadioButtonElement>(Elements.Locate.ByAutomationId("AddAContactDefaultRadio"), out buttonElement);
        }

        internal bool TryGetDeleteButton(out IButtonElement buttonElement)
        {
            return TryCreateElement<IButtonElement>(Elements.Locate.ByAutomationId("AddAContactDeleteNumberButton"), out buttonElement);
        }
    }

}
