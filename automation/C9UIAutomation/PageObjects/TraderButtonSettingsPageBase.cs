/*
 * Page object for a trader button's advanced settings page, either located by the automation id
 * TraderButtonAdvancedSettingsPage in the one-argument constructor or supplied by the caller.
 * Close and Save are located with Absolute locators, while the other controls use Relative
 * locators; every getter searches again on each call and nothing is cached. Many getters have a
 * Try twin that calls TryCreateElement with the same locator and returns a bool plus an out
 * element. GetAdvancedSettingsPage reads the content element's ItemType through Type and returns
 * the page class for that kind of button, handing over the same window and Element.
 */
using System;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class TraderButtonSettingsPageBase : PageBase
    {
        #region "Constructors"

        /// <summary>
        /// Re-locates the content element on every read and returns its ItemType;
        /// GetAdvancedSettingsPage converts this value to choose a page class.
        /// </summary>
        internal string Type => GetContentElement().ItemType;

        /// <summary>
        /// Element is assigned only by this line, so the lookup of the page root runs before any
        /// Element is set and uses an Absolute locator.
        /// </summary>
        public TraderButtonSettingsPageBase(IWindowElement windowElement) : base(windowElement)
        {
            Element = WaitCreateElement<IElement>(Locate.ByAutomationId("TraderButtonAdvancedSettingsPage", ReferenceType.Absolute));
        }

        /// <summary>
        /// Takes an already located page element and hands it to the base constructor instead of
        /// searching; GetAdvancedSettingsPage passes its own WindowElement and Element to the
        /// type-specific pages in the same shape.
        /// </summary>
        public TraderButtonSettingsPageBase(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }

        /// <summary>
        /// Uses the same Absolute locator as the one-argument constructor and returns
        /// TryCreateElement's result; Element is left unchanged, so a caller that wants a page
        /// object passes the returned element to the two-argument constructor.
        /// </summary>
        internal bool TryGetElement(out IElement element)
        {
            return TryCreateElement(Locate.ByAutomationId("TraderButtonAdvancedSettingsPage", ReferenceType.Absolute), out element);
        }

        #endregion

        #region "Methods"

        /// <summary>
        /// Close and Save are found with Absolute locators, unlike the getters below them, which
        /// all use Relative ones.
        /// </summary>
        internal IButtonElement GetCloseButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("AdvancedSettingsClose", ReferenceType.Absolute));
        }

        internal IButtonElement GetSaveButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("AdvancedSettingsSave", ReferenceType.Absolute));
        }

        /// <summary>
        /// Source of the Type property; the ItemType of this element decides which page class
        /// GetAdvancedSettingsPage builds.
        /// </summary>
        internal IElement GetContentElement()
        {
            return WaitCreateElement<IElement>(Locate.ByAutomationId("TraderButtonAdvancedSettingsPageContent", ReferenceType.Relative));
        }

        /// <summary>
        /// The ITextBoxElement form of the button label; GetButtonLabelText looks up a different id
        /// and returns an ITextElement.
        /// </summary>
        internal ITextBoxElement GetButtonLabelTextBox()
        {
            return WaitCreateElement<ITextBoxElement>(Locate.ByAutomationId("TraderButtonAdvancedSettingsPageButtonLabelTextBox", ReferenceType.Relative));
        }
        internal ITextElement GetButtonLabelText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("TraderButtonAdvancedSettingsPageButtonLabelText", ReferenceType.Relative));
        }

        internal ITextElement GetDefaultAudioDeviceText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("TraderButtonAdvancedSettingsPageDefaultAudioDevice", ReferenceType.Relative));
        }
        
        
        internal IElement GetShowBehaviorElement()
        {
            return WaitCreateElement<IElement>(Locate.ByAutomationId("AdvancedSettingsShowButtonBehavior", ReferenceType.Relative));
        }

        /// <summary>
        /// GetButtonBehaviorComboBox, TryGetButtonBehaviorComboBox and GetButtonBehaviorText all
        /// use the id AdvancedSettingsButtonBehavior; only the requested element type differs, so
        /// the same control can be read as a combo box or as text.
        /// </summary>
        internal IComboBoxElement GetButtonBehaviorComboBox()
        {
            return WaitCreateElement<IComboBoxElement>(Locate.ByAutomationId("AdvancedSettingsButtonBehavior", ReferenceType.Relative));
        }

        /// <summary>
        /// Try twin of GetButtonBehaviorComboBox: the return value tells whether TryCreateElement
        /// found the control, and the out parameter carries the element.
        /// </summary>
        internal bool TryGetButtonBehaviorComboBox(out IComboBoxElement element)
        {
            return TryCreateElement(Locate.ByAutomationId("AdvancedSettingsButtonBehavior", ReferenceType.Relative), out element);
        }

        internal ITextElement GetButtonBehaviorText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("AdvancedSettingsButtonBehavior", ReferenceType.Relative));
        }

        internal IComboBoxElement GetRingToneComboBox()
        {
            return WaitCreateElement<IComboBoxElement>(Locate.ByAutomationId("AdvancedSettingsRingtone", ReferenceType.Relative));
        }

        internal IComboBoxElement GetRingCadenceComboBox()
        {
            return WaitCreateElement<IComboBoxElement>(Locate.ByAutomationId("AdvancedSettingsRingCadence", ReferenceType.Relative));
        }

        /// <summary>
        /// The ring volume mute button, slider and max button are three separate controls with
        /// their own ids.
        /// </summary>
        internal IButtonElement GetRingVolumeMuteButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("AdvancedSettingsRingVolumeMuteButton", ReferenceType.Relative));
        }

        internal IHorizontalSliderElement GetRingVolumeSlider()
        {
            return WaitCreateElement<IHorizontalSliderElement>(Locate.ByAutomationId("AdvancedSettingsRingVolumeSlider", ReferenceType.Relative));
        }

        internal IButtonElement GetRingVolumeMaxButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("AdvancedSettingsRingVolumeMaxButton", ReferenceType.Relative));
        }

        internal IToggleButtonElement GetPopupToggleButton()
        {
            return WaitCreateElement<IToggleButtonElement>(Locate.ByAutomationId("AdvancedSettingsPopup", ReferenceType.Relative));
        }

        internal IToggleButtonElement GetIHoldRecallToggleButton()
        {
            return WaitCreateElement<IToggleButtonElement>(Locate.ByAutomationId("AdvancedSettingsIHoldRecall", ReferenceType.Relative));
        }

        internal IToggleButtonElement GetUHoldRecallToggleButton()
        {
            return WaitCreateElement<IToggleButtonElement>(Locate.ByAutomationId("AdvancedSettingsUHoldRecall", ReferenceType.Relative));
        }

        internal IToggleButtonElement GetPriorityToggleButton()
        {
            return WaitCreateElement<IToggleButtonElement>(Locate.ByAutomationId("AdvancedSettingsPriority", ReferenceType.Relative));
        }

        /// <summary>
        /// The Get and Try forms each hold their own copy of this id literal, so a change to it has
        /// to be made in both.
        /// </summary>
        internal IToggleButtonElement GetPrivacyToggleButton()
        {
            return WaitCreateElement<IToggleButtonElement>(Locate.ByAutomationId("AdvancedSettingsPrivacyComboBox", ReferenceType.Relative));
        }

        /// <summary>
        /// Try twin of GetPrivacyToggleButton with the same locator; the result comes back through
        /// the bool and the out element.
        /// </summary>
        internal bool TryGetPrivacyToggleButton(out IToggleButtonElement element)
        {
            return TryCreateElement(Locate.ByAutomationId("AdvancedSettingsPrivacyComboBox", ReferenceType.Relative), out element);
        }

        internal IToggleButtonElement GetFloatToggleButton()
        {
            return WaitCreateElement<IToggleButtonElement>(Locate.ByAutomationId("AdvancedSettingsFloat", ReferenceType.Relative));
        }

        internal IToggleButtonElement GetRemoteActiveFloatToggleButton()
        {
            return WaitCreateElement<IToggleButtonElement>(Locate.ByAutomationId("AdvancedSettingsRemoteActiveFloat", ReferenceType.Relative));
        }
        
        internal ITextElement GetConnectionRecordedText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("AdvancedSettingsConnectionRecorded", ReferenceType.Relative));
        }

        /// <summary>
        /// Try twin of GetConnectionRecordedText, sharing its id literal.
        /// </summary>
        internal bool TryGetConnectionRecordedText(out ITextElement element)
        {
            return TryCreateElement(Locate.ByAutomationId("AdvancedSettingsConnectionRecorded", ReferenceType.Relative), out element);
        }

        internal ITextElement GetFirstNameText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("AdvancedSettingsFirstName", ReferenceType.Relative));
        }
        
        internal ITextElement GetLastNameText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("AdvancedSettingsLastName", ReferenceType.Relative));
        }

        internal ITextElement GetBoxOnDescriptionText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("TraderButtonAdvancedSettingsPageShowBoxOnDescriptionText", ReferenceType.Relative));
        }

        /// <summary>
        /// Try twin of GetBoxOnDescriptionText, sharing its id literal.
        /// </summary>
        internal bool TryGetBoxOnDescriptionText(out ITextElement element)
        {
            return TryCreateElement(Locate.ByAutomationId("TraderButtonAdvancedSettingsPageShowBoxOnDescriptionText", ReferenceType.Relative), out element);
        }

        internal IToggleButtonElement GetBoxOnToggleButton()
        {
            return WaitCreateElement<IToggleButtonElement>(Locate.ByAutomationId("AdvancedSettingsBoxOnToggleButton", ReferenceType.Relative));
        }

        /// <summary>
        /// Try twin of GetBoxOnToggleButton, sharing its id literal.
        /// </summary>
        internal bool TryGetBoxOnToggleButton(out IToggleButtonElement element)
        {
            return TryCreateElement(Locate.ByAutomationId("AdvancedSettingsBoxOnToggleButton", ReferenceType.Relative), out element);
        }

        internal IComboBoxElement GetExtensionNumberComboBox()
        {
            return WaitCreateElement<IComboBoxElement>(Locate.ByAutomationId("AdvancedSettingsExtensionNumberComboBox", ReferenceType.Relative));
        }

        internal IComboBoxElement GetPreferredLineComboBox()
        {
            return WaitCreateElement<IComboBoxElement>(Locate.ByAutomationId("AdvancedSettingsPreferredLineComboBox", ReferenceType.Relative));
        }

        internal IComboBoxElement GetReceiveCallModeComboBox()
        {
            return WaitCreateElement<IComboBoxElement>(Locate.ByAutomationId("AdvancedSettingsReceiveCallModeComboBox", ReferenceType.Relative));
        }

        internal IComboBoxElement GetDefaultNumberComboBox()
        {
            return WaitCreateElement<IComboBoxElement>(Locate.ByAutomationId("AdvancedSettingsDefaultNumberComboBox", ReferenceType.Relative));
        }

        internal IToggleButtonElement GetAutoConnectToggleButton()
        {
            return WaitCreateElement<IToggleButtonElement>(Locate.ByAutomationId("AdvancedSettingsAutoConnectToggleButton", ReferenceType.Relative));
        }

        internal IComboBoxElement GetAudioDeviceComboBox()
        {
            return WaitCreateElement<IComboBoxElement>(Locate.ByAutomationId("AdvancedSettingsAudioDeviceComboBox", ReferenceType.Relative));
        }

        /// <summary>
        /// Shares its id literal with TryGetSpeakerPreferenceComboBox; both literals have to match
        /// the automation id exactly as the page exposes it.
        /// </summary>
        internal IComboBoxElement GetSpeakerPreferenceComboBox()
        {
            return WaitCreateElement<IComboBoxElement>(Locate.ByAutomationId("AdvancedSettingsSpeakerPreferrenceComboBox", ReferenceType.Relative));
        }

        internal bool TryGetSpeakerPreferenceComboBox(out IComboBoxElement element)
        {
            return TryCreateElement(Locate.ByAutomationId("AdvancedSettingsSpeakerPreferrenceComboBox", ReferenceType.Relative), out element);
        }
        
        internal IComboBoxElement GetAudioPositionComboBox()
        {
            return WaitCreateElement<IComboBoxElement>(Locate.ByAutomationId("AdvancedSettingsAudioPositionComboBox", ReferenceType.Relative));
        }

        internal IComboBoxElement GetPositionalAudioComboBox()
        {
            return WaitCreateElement<IComboBoxElement>(Locate.ByAutomationId("AdvancedSettingsPositionalAudioComboBox", ReferenceType.Relative));
        }

        /// <summary>
        /// Try twin of GetPositionalAudioComboBox, sharing its id literal.
        /// </summary>
        internal bool TryGetPositionalAudioComboBox(out IComboBoxElement element)
        {
            return TryCreateElement(Locate.ByAutomationId("AdvancedSettingsPositionalAudioComboBox", ReferenceType.Relative), out element);
        }

        internal IToggleButtonElement GetAutoSignalToggleButton()
        {
            return WaitCreateElement<IToggleButtonElement>(Locate.ByAutomationId("AdvancedSettingsAutoSignalToggleButton", ReferenceType.Relative));
        }

        /// <summary>
        /// Try twin of GetAutoSignalToggleButton, sharing its id literal.
        /// </summary>
        internal bool TryGetAutoSignalToggleButton(out IToggleButtonElement element)
        {
            return TryCreateElement(Locate.ByAutomationId("AdvancedSettingsAutoSignalToggleButton", ReferenceType.Relative), out element);
        }

        /// <summary>
        /// Returns the generic element under AdvancedSettingsIsTalker; GetTalkEnabledTextElement
        /// reads a separate text id instead.
        /// </summary>
        internal IElement GetIsTalkerElement()
        {
            return WaitCreateElement<IElement>(Locate.ByAutomationId("AdvancedSettingsIsTalker", ReferenceType.Relative));
        }
        
        internal ITextElement GetTalkEnabledTextElement()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("TraderButtonAdvancedSettingsPageIsTalkerText", ReferenceType.Relative));
        }

        internal ITextElement GetFirmNameText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("AdvancedSettingsFirmName", ReferenceType.Relative));
        }

        /// <summary>
        /// Locates the same id, BroadcastBtnLabelComb, as GetGroupsAutoCompleteBoxElement and
        /// returns the same element type.
        /// </summary>
        internal IElement GetAddButtonAutoCompleteBox()
        {
            return WaitCreateElement<IElement>(Locate.ByAutomationId("BroadcastBtnLabelComb", ReferenceType.Relative));
        }

        /// <summary>
        /// Builds the automation id from the item name plus the suffix _connection; for itemName
        /// Desk1 it looks up Desk1_connection.
        /// </summary>
        internal IElement GetGroupConnectionListItem(string itemName)
        {
            return WaitCreateElement<IElement>(Locate.ByAutomationId($"{itemName}_connection", ReferenceType.Relative));
        }

        internal IButtonElement GetAddButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("AdvancedSettingsGroupAddConnectionButton", ReferenceType.Relative));
        }

        internal ITextElement GetExtensionNumberText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("AdvancedSettingsExtensionNumber", ReferenceType.Relative));
        }

        /// <summary>
        /// Count text and list come in pairs for three lists here: button users, far-end users and
        /// group users.
        /// </summary>
        internal ITextElement GetButtonUsersCount()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("AdvancedSettingsButtonUsersListCount", ReferenceType.Relative));
        }

        /// <summary>
        /// Passes the list's Relative locator and a Relative class-name locator for ListBoxItem
        /// entries, and returns the entries as IListItemElement; the count shown on the page is
        /// read separately through GetButtonUsersCount.
        /// </summary>
        internal IElementList<IListItemElement> GetButtonUsersList()
        {
            return WaitCreateElementList<IListItemElement>(Locate.ByAutomationId("AdvancedSettingsButtonUsersList", ReferenceType.Relative), Locate.ByClassName("ListBoxItem", ReferenceType.Relative));
        }

        internal ITextElement GetFarEndUsersCount()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("AdvancedSettingsFarEndUsersListCount", ReferenceType.Relative));
        }

        /// <summary>
        /// Same two-locator lookup as GetButtonUsersList, for the far-end users list.
        /// </summary>
        internal IElementList<IListItemElement> GetFarEndUsersList()
        {
            return WaitCreateElementList<IListItemElement>(Locate.ByAutomationId("AdvancedSettingsFarEndUsersList", ReferenceType.Relative), Locate.ByClassName("ListBoxItem", ReferenceType.Relative));
        }

        internal ITextElement GetGroupUsersCount()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("AdvancedSettingsGroupUsersListCount", ReferenceType.Relative));
        }

        /// <summary>
        /// Same two-locator lookup as GetButtonUsersList, for the group users list.
        /// </summary>
        internal IElementList<IListItemElement> GetGroupUsersList()
        {
            return WaitCreateElementList<IListItemElement>(Locate.ByAutomationId("AdvancedSettingsGroupUsersList", ReferenceType.Relative), Locate.ByClassName("ListBoxItem", ReferenceType.Relative));
        }

        internal IElement GetGroupsAutoCompleteBoxElement()
        {
            return WaitCreateElement<IElement>(Locate.ByAutomationId("BroadcastBtnLabelComb", ReferenceType.Relative));
        }

        /// <summary>
        /// Entries are matched by a shared automation id inside AdvancedSettingsConnectionsList
        /// rather than by class name, and are returned as plain IElement.
        /// </summary>
        internal IElementList<IElement> GetAssignedButtonElementList()
        {
            return WaitCreateElementList<IElement>(Locate.ByAutomationId("AdvancedSettingsConnectionsList", ReferenceType.Relative), Locate.ByAutomationId("GroupButtonAdvancedSettingsAssignedButton", ReferenceType.Relative));
        }

        /// <summary>
        /// Wraps the groups auto-complete element in an AutoCompleteTextBox typed on
        /// EditPageCallButtonPageBase and passes this page's WindowElement; each call locates the
        /// element again and builds a new wrapper.
        /// </summary>
        internal PageObjects.Controls.AutoCompleteTextBox<EditPageCallButtonPageBase> GetGroupsAutoCompleteTextBox()
        {
            return new PageObjects.Controls.AutoCompleteTextBox<EditPageCallButtonPageBase>(WindowElement, GetGroupsAutoCompleteBoxElement());
        }

        internal ITextElement GetConnectionIdText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("AdvancedSettingsConnectionId", ReferenceType.Relative));
        }

        internal IButtonElement GetCopyConnectionIdButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("AdvancedSettingsConnectionIdCopyButton", ReferenceType.Relative));
        }

        /// <summary>
        /// Maps the content's ItemType to a button kind and returns the matching settings page,
        /// built on this page's WindowElement and Element so that it addresses the same on-screen
        /// page. For example, a type that converts to Hoot yields a HootTraderButtonSettingsPage,
        /// and ShoutListenOnly yields a ShoutListenTraderButtonSettingsPage.
        /// </summary>
        internal ITraderButtonSettingsPage GetAdvancedSettingsPage()
        {
            // Reads Type once, so the content element is located a single time per call.
            var itemType = DrameNix.Common.Automation.TypesExtensions.ToTraderButtonSettingsType(Type);
            switch (itemType)
            {
                case DrameNix.Common.Automation.TraderButtonSettingsType.CdtLineAppearance:
                    return new CdtLineAppearanceTraderButtonSettingsPage(WindowElement, Element);
                case DrameNix.Common.Automation.TraderButtonSettingsType.CdtSpeedDial:
                    return new CdtSpeedDialTraderButtonSettingsPage(WindowElement, Element);
                case DrameNix.Common.Automation.TraderButtonSettingsType.Group:
                    return new GroupTraderButtonSettingsPage(WindowElement, Element);
                case DrameNix.Common.Automation.TraderButtonSettingsType.Intercom:
                    return new IntercomTraderButtonSettingsPage(WindowElement, Element);
                case DrameNix.Common.Automation.TraderButtonSettingsType.Hoot:
                    return new HootTraderButtonSettingsPage(WindowElement, Element);
                case DrameNix.Common.Automation.TraderButtonSettingsType.NonMulticastHoot:
                    return new NonMulticastHootTraderButtonSettingsPage(WindowElement, Element);
                case DrameNix.Common.Automation.TraderButtonSettingsType.PbxLineAppearance:
                    return new PbxLineAppearanceTraderButtonSettingsPage(WindowElement, Element);
                case DrameNix.Common.Automation.TraderButtonSettingsType.PbxSpeedDial:
                    return new PbxSpeedDialTraderButtonSettingsPage(WindowElement, Element);
                case DrameNix.Common.Automation.TraderButtonSettingsType.RingDown:
                    return new RingDownTraderButtonSettingsPage(WindowElement, Element);
                case DrameNix.Common.Automation.TraderButtonSettingsType.ShoutListenOnly:
                    return new ShoutListenTraderButtonSettingsPage(WindowElement, Element);
                case DrameNix.Common.Automation.TraderButtonSettingsType.ShoutDown:
                    return new ShoutDownTraderButtonSettingsPage(WindowElement, Element);
                case DrameNix.Common.Automation.TraderButtonSettingsType.SipDynamicsIntercom:
                    return new SipDynamicIntercomTraderButtonSettingsPage(WindowElement, Element);
                // A converted value with no case here falls through and throws a generic Exception
                // whose fixed message does not include the type value.
                default:
                    throw new Exception("Settings page not recognised");
            }
        }


        #endregion
    }
}
