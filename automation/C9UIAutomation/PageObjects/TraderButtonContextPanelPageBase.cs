/*
 * Models the trader button context menu as a page object. The constructor waits for the menu and
 * stores it as Element, so Type and Label read the menu's ItemType and ItemStatus. Each getter
 * waits for one control by automation id and returns it typed for what a test will do with it:
 * radio button, toggle, combo box, slider, button or text. Most user panels come in pairs: a Count
 * method returns a list container as text, and the matching List method returns the ButtonUser
 * items inside that same container. Nothing is cached, so every call looks its control up again.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class TraderButtonContextPanelPageBase : PageBase
    {
        /// <summary>
        /// Both read the context-menu element assigned in the constructor.
        /// </summary>
        internal string Type => Element.ItemType;
        internal string Label => Element.ItemStatus;

        public TraderButtonContextPanelPageBase(IWindowElement windowElement) : base(windowElement)
        {
            // Creating this page object depends on the menu being present, because the constructor
            // waits for it here before any getter can run.
            Element = WaitCreateElement<IContextMenuElement>(Locate.ByAutomationId("TraderButtonContextMenu"));
        }

        /// <summary>
        /// Unlike the constructor and GetContextMenuElement, this uses TryCreateElement. It reports
        /// success as a bool and passes the element back through the out parameter, so a test can
        /// check for the menu without the waiting lookup.
        /// </summary>
        internal bool TryGetContextPanelElement(out IElement element)
        {
            return TryCreateElement(Locate.ByAutomationId("TraderButtonContextMenu", ReferenceType.Absolute), out element);
        }

        /// <summary>
        /// Looks the menu up again with an absolute reference instead of returning the stored
        /// Element, so each call gets a freshly located element.
        /// </summary>
        internal IContextMenuElement GetContextMenuElement()
        {
            return WaitCreateElement<IContextMenuElement>(Locate.ByAutomationId("TraderButtonContextMenu", ReferenceType.Absolute));
        }

        /// <summary>
        /// The three audio-route radio buttons are separate lookups. Only
        /// GetRightHandsetRadioButton is public; the other two are internal.
        /// </summary>
        internal IRadioButtonElement GetLeftHandsetRadioButton()
        {
            return WaitCreateElement<IRadioButtonElement>(Locate.ByAutomationId("LHS_Button"));
        }

        internal IRadioButtonElement GetMicrophoneRadioButton()
        {
            return WaitCreateElement<IRadioButtonElement>(Locate.ByAutomationId("Mic_Button"));
        }

        public IRadioButtonElement GetRightHandsetRadioButton()
        {
            return WaitCreateElement<IRadioButtonElement>(Locate.ByAutomationId("RHS_Button"));
        }

        /// <summary>
        /// Ids on this menu use two prefixes, TraderButtonContextMenu and ContextMenuPage. The
        /// prefix of one getter's id says nothing about its neighbours' ids.
        /// </summary>
        internal IToggleButtonElement GetFloatToggleButton()
        {
            return WaitCreateElement<IToggleButtonElement>(Locate.ByAutomationId("TraderButtonContextMenuFloatToggleButton"));
        }

        internal IToggleButtonElement GetRemoteActiveFloatToggleButton()
        {
            return WaitCreateElement<IToggleButtonElement>(Locate.ByAutomationId("ContextMenuPageRemoteActiveFloatToggleButton"));
        }

        /// <summary>
        /// Ids ending in ToggleSwitch are still returned as IToggleButtonElement.
        /// </summary>
        internal IToggleButtonElement GetPrivacyToggleButton()
        {
            return WaitCreateElement<IToggleButtonElement>(Locate.ByAutomationId("TraderButtonContextMenuPrivacyToggleSwitch"));
        }

        internal IToggleButtonElement GetAutoSignalToggleButton()
        {
            return WaitCreateElement<IToggleButtonElement>(Locate.ByAutomationId("TraderButtonContextMenuAutoSignalToggleSwitch"));
        }

        internal IToggleButtonElement GetAutoConnectToggleButton()
        {
            return WaitCreateElement<IToggleButtonElement>(Locate.ByAutomationId("TraderButtonContextMenuAutoConnectToggleSwitch"));
        }

        internal IToggleButtonElement GetRecordingOnDemandToggleButton()
        {
            return WaitCreateElement<IToggleButtonElement>(Locate.ByAutomationId("TraderButtonContextMenuRecordingOnDemandToggleButton"));
        }

        internal IComboBoxElement GetReceiveCallStateComboBoxList()
        {
            return WaitCreateElement<IComboBoxElement>(Locate.ByAutomationId("TraderButtonContextMenuReceiveCallStateComboBox"));
        }

        internal IComboBoxElement GetExtensionsComboBoxList()
        {
            return WaitCreateElement<IComboBoxElement>(Locate.ByAutomationId("TraderButtonContextMenuExtensionsComboBox"));
        }

        /// <summary>
        /// Resolves the same automation id as GetAdvancedSettingsButton, so both return the
        /// advanced settings button.
        /// </summary>
        internal IButtonElement GetElement()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("TraderButtonContextMenuAdvancedSettingsButton"));
        }

        internal IButtonElement GetRingVolumeMuteButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("TraderButtonContextMenuRingVolumeMuteSlider"));
        }

        /// <summary>
        /// The two volume sliders come back as different types: horizontal for ring volume and
        /// vertical for button volume.
        /// </summary>
        internal IHorizontalSliderElement GetRingVolumeSlider()
        {
            return WaitCreateElement<IHorizontalSliderElement>(Locate.ByAutomationId("TraderButtonContextMenuRingVolumeSlider"));
        }

        internal IVerticalSliderElement GetButtonVolumeSlider()
        {
            return WaitCreateElement<IVerticalSliderElement>(Locate.ByAutomationId("ContextMenuPageVolumeSlider"));
        }

        internal IButtonElement GetRingVolumeMaxButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("TraderButtonContextMenuRingVolumeMaxButton"));
        }

        internal IToggleButtonElement GetLatchingToggle()
        {
            return WaitCreateElement<IToggleButtonElement>(Locate.ByAutomationId("ContextMenuPageLatchingToggleButton"));
        }

        internal IComboBoxElement GetAudioPositionComboBoxList()
        {
            // This id does not follow the prefixed pattern of its neighbours and must be matched
            // exactly as written.
            return WaitCreateElement<IComboBoxElement>(Locate.ByAutomationId("audio_position"));
        }

        internal IButtonElement GetForceStartBoxOnCallButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("TraderButtonContextForceStartBoxOnCallButton"));
        }

        internal IButtonElement GetBargeAndBoxOnCallButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("TraderButtonContextBargeAndBoxOnCallButton"));
        }

        internal IButtonElement GetAdvancedSettingsButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("TraderButtonContextMenuAdvancedSettingsButton"));
        }

        /// <summary>
        /// Constructs a TraderButtonSettingsPage on the same window and returns it as its base
        /// type. No lookup happens in this method itself.
        /// </summary>
        internal TraderButtonSettingsPageBase GetTraderButtonSettingsPageBase()
        {
            return new TraderButtonSettingsPage(WindowElement);
        }

        /// <summary>
        /// GetButtonUsersElement and GetButtonUsersList share the UsersList container; the list
        /// form returns its ButtonUser children.
        /// </summary>
        internal ITextElement GetButtonUsersElement()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("TraderButtonContextMenuPageUsersList"));
        }

        internal IElementList<IElement> GetButtonUsersList()
        {
            return WaitCreateElementList<IElement>(Locate.ByAutomationId("TraderButtonContextMenuPageUsersList"), Locate.ByAutomationId("ButtonUser"));
        }

        /// <summary>
        /// Looks up the same container as GetButtonMyGroupUsersList, not a separate count element.
        /// </summary>
        internal ITextElement GetButtonMyGroupUsersCount()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("TraderButtonContextMenuPageLocalUsersList"));
        }

        /// <summary>
        /// Uses the same container as GetButtonMyGroupUsersCount, with its ButtonUser children as
        /// the items.
        /// </summary>
        internal IElementList<IElement> GetButtonMyGroupUsersList()
        {
            return WaitCreateElementList<IElement>(Locate.ByAutomationId("TraderButtonContextMenuPageLocalUsersList"), Locate.ByAutomationId("ButtonUser"));
        }

        internal ITextElement GetButtonFarEndUsersCount()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("TraderButtonContextMenuPageFarEndUsersList"));
        }

        internal IElementList<IElement> GetButtonFarEndUsersList()
        {
            return WaitCreateElementList<IElement>(Locate.ByAutomationId("TraderButtonContextMenuPageFarEndUsersList"), Locate.ByAutomationId("ButtonUser"));
        }

        /// <summary>
        /// Returns the FirmSubscribersList container as a text element. No List method on this page
        /// uses that container.
        /// </summary>
        internal ITextElement GetButtonUserCount()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("TraderButtonContextMenuPageFirmSubscribersList"));
        }

        internal ITextElement GetButtonMyFirmSubscribersCount()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("TraderButtonContextMenuPageMyFirmSubscribersCount"));
        }

        /// <summary>
        /// The ButtonUser items are read from the element whose id ends in Count, the same element
        /// GetButtonMyFirmSubscribersCount returns.
        /// </summary>
        internal IElementList<IElement> GetButtonMyFirmSubscribersList()
        {
            return WaitCreateElementList<IElement>(Locate.ByAutomationId("TraderButtonContextMenuPageMyFirmSubscribersCount"), Locate.ByAutomationId("ButtonUser"));
        }

        internal ITextElement GetButtonActiveParticipantsCount()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("TraderButtonContextMenuPageActiveParticipantsCount"));
        }

        /// <summary>
        /// The ButtonUser items come from the element GetButtonActiveParticipantsCount returns.
        /// </summary>
        internal IElementList<IElement> GetButtonMyActiveParticipantsList()
        {
            return WaitCreateElementList<IElement>(Locate.ByAutomationId("TraderButtonContextMenuPageActiveParticipantsCount"), Locate.ByAutomationId("ButtonUser"));
        }
    }
}
