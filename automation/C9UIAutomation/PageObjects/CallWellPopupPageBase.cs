/*
 * Models the call-well popup for UI automation tests. It covers the activity, dial pad and speed
 * dial tabs, plus the intercom new-call, recent-call and ongoing-call views. Each getter resolves
 * a control by its automation id. Most getters use WaitCreateElement or WaitCreateElementList,
 * scoped by PageBase to the popup element passed to the constructor. The speed dial getters can
 * hand back the popup's list rows. GetSpeedDialsContactList picks whichever contact list is
 * showing, and GetSpeedDialContactPage wraps one row in the page class that matches its item type.
 * Tests are expected to switch to the right tab before they ask for that tab's controls.
 */
using System;
using DrameNix.Common.Automation;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    /// <summary>
    /// The popup element passed in is both the search scope for the getters and the source of Type
    /// and Status.
    /// </summary>
    public class CallWellPopupPageBase : PageBase, ICallWellPopupPageBase
    {
        /// <summary>
        /// Hands both the window and the popup element to PageBase. Several row page classes
        /// instead call base(windowElement) and assign Element afterwards.
        /// </summary>
        public CallWellPopupPageBase(IWindowElement windowElement, IElement element) : base(windowElement, element) { }

        /// <summary>
        /// Reads ItemType and ItemStatus straight from the wrapped element on every access, so the
        /// values reflect the UI at the moment of the read.
        /// </summary>
        internal string Type => Element.ItemType;

        internal string Status => Element.ItemStatus;

        internal IButtonElement GetCloseButton()
        {
            // This is the only lookup here marked ReferenceType.Absolute. The other lookups use
            // the default reference type.
            return this.WaitCreateElement<IButtonElement>(Locate.ByAutomationId("SettingsCloseBlk", ReferenceType.Absolute));
        }

        internal ITabItemElement GetActivityTabItem()
        {
            return this.WaitCreateElement<ITabItemElement>(Locate.ByAutomationId("DialToneCallWellActivityTabButton"));
        }

        internal ITabItemElement GetDialPadTabItem()
        {
            return this.WaitCreateElement<ITabItemElement>(Locate.ByAutomationId("DialToneCallWellDialPadTabButton"));
        }

        internal ITabItemElement GetSpeedDialsTabItem()
        {
            return this.WaitCreateElement<ITabItemElement>(Locate.ByAutomationId("DialToneCallWellSpeedDialsTabButton"));
        }

        internal IElementList<IElement> ActivityCallList()
        {
            // The first locator finds the active call list container and the second matches each
            // CdtActiveCallElement row inside it.
            return this.WaitCreateElementList<IElement>(Locate.ByAutomationId("DialTonePopupPageActiveCallList"),
                Locate.ByAutomationId("CdtActiveCallElement"));
        }

        internal IElement GetDialPadPanelElement()
        {
            return this.WaitCreateElement<IElement>(Locate.ByAutomationId("DialPadPanel"));
        }

        internal ITextBoxElement GetSpeedDialsSearchTextBox()
        {
            return this.WaitCreateElement<ITextBoxElement>(Locate.ByAutomationId("SpeedDialSearch"));
        }

        internal IComboBoxElement GetSpeedDialsModeComboBoxList()
        {
            return this.WaitCreateElement<IComboBoxElement>(Locate.ByAutomationId("SpeedDialsModeComboBox"));
        }

        /// <summary>
        /// Wraps a row taken from GetSpeedDialList or GetSearchResultList so its name, phone
        /// numbers and buttons can be read.
        /// </summary>
        internal ICallWellSpeedDialContactPageBase GetContactPageBase(IElement element)
        {
            return new CallWellSpeedDialContactPageBase(WindowElement, element);
        }

        internal IElementList<IElement> GetSpeedDialList()
        {
            return this.WaitCreateElementList<IElement>(Locate.ByAutomationId("SpeedDialList"), Locate.ByAutomationId("ContactPage"));
        }

        internal IElementList<IElement> GetSearchResultList()
        {
            return this.WaitCreateElementList<IElement>(Locate.ByAutomationId("SpeedDialsContactList"), Locate.ByAutomationId("ContactPage"));
        }

        internal bool TryGetSpeedDialsContact()
        {
            // Uses TryCreateElement and discards the found element, so the caller gets only a bool
            // saying whether any ContactPage row exists. None of the WaitCreateElement getters
            // reports this.
            return this.TryCreateElement(Locate.ByAutomationId("ContactPage"), out IElement _);
        }

        internal ITextElement GetSpeedDialsNoSpeedDialMessageText()
        {
            return this.WaitCreateElement<ITextElement>(Locate.ByAutomationId("NoSpeedDialsMessage"));
        }

        /// <summary>
        /// Chooses between the two lists that hold ContactPage rows. SpeedDialList is checked
        /// first, so it wins when both are displayed. SpeedDialsContactList is used only when
        /// SpeedDialList is not displayed and it is.
        /// </summary>
        internal IElementList<IElement> GetSpeedDialsContactList()
        {
            if(GetSpeedDialList().Displayed)
            {
                // Each getter is called again to build the returned list, so the Displayed check
                // and the returned object come from separate lookups.
                return GetSpeedDialList();
            }

            if(GetSearchResultList().Displayed)
            {
                return GetSearchResultList();
            }

            // Reached when neither list reports Displayed, for example when a message such as
            // NoSpeedDialsMessage or NoContactsFoundMessage is shown instead.
            throw new Exception("Could not locate the speed dial contact list");
        }

        internal IDialTonePopupSpeedDialContactPage GetSpeedDialContactPage(IElement element)
        {
            // Builds a temporary CallWellSpeedDialContactPageBase only to read the row's ItemType.
            // The returned page wraps the same window and element.
            var pageBase = new CallWellSpeedDialContactPageBase(WindowElement, element);

            // Each of the three known contact types maps to its own page class. Any other value
            // from ToSpeedDialContactType throws below.
            switch(pageBase.Type.ToSpeedDialContactType())
            {
                case SpeedDialContactType.ContactInfo:
                    return new SpeedDialsContactPage(WindowElement, element);
                case SpeedDialContactType.CdtSpeedDial:
                    return new CdtSpeedDialsContactPage(WindowElement, element);
                case SpeedDialContactType.PbxSpeedDial:
                    return new PbxSpeedDialsContactPage(WindowElement, element);
                default:
                    throw new Exception("Cannot create speed dial contact");
            }
        }

        internal ITextElement GetSpeedDialsNoContactsFoundMessageText()
        {
            return this.WaitCreateElement<ITextElement>(Locate.ByAutomationId("NoContactsFoundMessage"));
        }

        internal ITextBoxElement GetDigitStringTextBox()
        {
            return this.WaitCreateElement<ITextBoxElement>(Locate.ByAutomationId("DialPadTextField"));
        }

        internal IButtonElement GetDigitStringEraseButton()
        {
            return this.WaitCreateElement<IButtonElement>(Locate.ByAutomationId("DialPadEraseIcon"));
        }

        internal IButtonElement GetNumberOneButton()
        {
            // The twelve keypad getters each find one dial pad button by its own automation id.
            // They are separate methods, so tests can press digits, star and hash individually.
            return this.WaitCreateElement<IButtonElement>(Locate.ByAutomationId("DialPadNumberOne"));
        }

        internal IButtonElement GetNumberTwoButton()
        {
            return this.WaitCreateElement<IButtonElement>(Locate.ByAutomationId("DialPadNumberTwo"));
        }

        internal IButtonElement GetNumberThreeButton()
        {
            return this.WaitCreateElement<IButtonElement>(Locate.ByAutomationId("DialPadNumberThree"));
        }

        internal IButtonElement GetNumberFourButton()
        {
            return this.WaitCreateElement<IButtonElement>(Locate.ByAutomationId("DialPadNumberFour"));
        }

        internal IButtonElement GetNumberFiveButton()
        {
            return this.WaitCreateElement<IButtonElement>(Locate.ByAutomationId("DialPadNumberFive"));
        }

        internal IButtonElement GetNumberSixButton()
        {
            return this.WaitCreateElement<IButtonElement>(Locate.ByAutomationId("DialPadNumberSix"));
        }

        internal IButtonElement GetNumberSevenButton()
        {
            return this.WaitCreateElement<IButtonElement>(Locate.ByAutomationId("DialPadNumberSeven"));
        }

        internal IButtonElement GetNumberEightButton()
        {
            return this.WaitCreateElement<IButtonElement>(Locate.ByAutomationId("DialPadNumberEight"));
        }

        internal IButtonElement GetNumberNineButton()
        {
            return this.WaitCreateElement<IButtonElement>(Locate.ByAutomationId("DialPadNumberNine"));
        }

        internal IButtonElement GetStarButton()
        {
            return this.WaitCreateElement<IButtonElement>(Locate.ByAutomationId("DialPadStar"));
        }

        internal IButtonElement GetNumberZeroButton()
        {
            return this.WaitCreateElement<IButtonElement>(Locate.ByAutomationId("DialPadNumberZero"));
        }

        internal IButtonElement GetHashTagButton()
        {
            return this.WaitCreateElement<IButtonElement>(Locate.ByAutomationId("DialPadHashTag"));
        }

        internal IComboBoxElement GetSelectExtensionComboBoxList()
        {
            return this.WaitCreateElement<IComboBoxElement>(Locate.ByAutomationId("DialPadSelectExtension"));
        }

        /// <summary>
        /// Wraps an item of the select-extension combo box. Unlike the speed dial wrapper, it is
        /// returned as the concrete class rather than an interface.
        /// </summary>
        internal ExtensionListItemPageBase GetExtensionListItemPageBase(IElement element)
        {
            return new ExtensionListItemPageBase(WindowElement, element);
        }

        internal IButtonElement GetDialPadCloseButton()
        {
            return this.WaitCreateElement<IButtonElement>(Locate.ByAutomationId("DialPadCloseBtn"));
        }

        internal IButtonElement GetSendButton()
        {
            return this.WaitCreateElement<IButtonElement>(Locate.ByAutomationId("DialPadPhoneBtn"));
        }

        internal IButtonElement GetBoxOnButton()
        {
            return this.WaitCreateElement<IButtonElement>(Locate.ByAutomationId("DialPadBoxOnBtn"));
        }

        internal IElement GetNewCallElement()
        {
            // The new-call and ongoing-call pages are separate elements. A test can check which
            // intercom view is active by looking up one or the other.
            return this.WaitCreateElement<IElement>(Locate.ByAutomationId("IntercomPopupCallWellNewCallPage"));
        }

        internal IElement GetOngoingCallElement()
        {
            return  this.WaitCreateElement<IElement>(Locate.ByAutomationId("IntercomPopupCallWellOngoingCallPage"));
        }

        internal IElementList<IElement> GetRecentCallList()
        {
            // Container DynamicGroupIntercomRecentCallList with RecentRecordId rows. Each row can
            // be wrapped in IntercomPopupRecentCallPageBase.
            return  this.WaitCreateElementList<IElement>(Locate.ByAutomationId("DynamicGroupIntercomRecentCallList"), Locate.ByAutomationId("RecentRecordId"));
        }

        internal bool HasRecentCallElement()
        {
            // Returns a bool that is true when at least one RecentRecordId row exists. Test code
            // uses it before calling GetRecentCallList.
            return this.TryCreateElement(Locate.ByAutomationId("RecentRecordId"), out IElement _);
        }

        internal IButtonElement GetAddButtonButton()
        {
            return this.WaitCreateElement<IButtonElement>(Locate.ByAutomationId("AddIntercomButton"));
        }

        internal IButtonElement GetStartCallButton()
        {
            return this.WaitCreateElement<IButtonElement>(Locate.ByAutomationId("IntercomStartCallBtn"));
        }

        internal ITextElement GetUserCountText()
        {
            return this.WaitCreateElement<ITextElement>(Locate.ByAutomationId("DynamicGroupIntercomUserCount"));
        }

        internal IElement GetChippedSearchControlElement()
        {
            return this.WaitCreateElement<IElement>(Locate.ByAutomationId("DynamicIntercomChippedSearch"));
        }

        internal ITextElement GetSipIntercomWarningMessageText()
        {
            return this.WaitCreateElement<ITextElement>(Locate.ByAutomationId("SipIntercomWarningMessage"));
        }

        internal IElement GetSearchControlElement()
        {
            return this.WaitCreateElement<IElement>(Locate.ByAutomationId("DynamicIntercomOngoingCallSearch"));
        }

        internal IElementList<IElement> GetOngoingCallParticipantList()
        {
            // Rows are matched by the Participant id inside the ongoing-call participants list.
            return this.WaitCreateElementList<IElement>(Locate.ByAutomationId("DynamicGroupIntercomOngoingCallParticipantsList"), Locate.ByAutomationId("Participant"));
        }
    }
}
