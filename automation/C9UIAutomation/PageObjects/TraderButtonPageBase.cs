using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    /// <summary>Base class for interacting with individual Trader buttons
    /// </summary>
    public class TraderButtonPageBase : PageBase
    {
        /// <summary>Constructor; stores provided <paramref name="windowElement"/> and <paramref name="element"/> .info contained in the base PageBase class
        /// </summary>
        public TraderButtonPageBase(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }

        /// <summary>Gets the text of the button
        /// <para>This is the value of the automation element's Name binding; it is not explicitly applied to the UI</para>
        /// <para>Some UI elements retrieve this value for display purposes (e.g. the fullscreen button)</para>
        /// </summary>
        /// <returns>Returns the string value of the automation element's Name binding; if the binding is empty, returns an empty string</returns>
        internal string Label {
            // Element.Name is read each time the property is accessed, so the value is current
            // rather than cached.
            get { return Element.Name; }
        }

        /// <summary>Gets the stringified value of the current status of the <see cref="Type"/>
        /// </summary>
        /// <returns>Returns the stringified value of the current status of the ITraderButtonVM's type
        /// <para>If the <see cref="IButtonElement"/> does not exist, returns an empty string</para></returns>
        internal string Status {
            // This comes from the automation ItemStatus property of the button element itself, not
            // from a child element.
            get { return Element.ItemStatus; }
        }

        /// <summary>Gets the stringified value of the name of the underlying <see cref="TraderButtonType">TraderButtonType</see> enum value
        /// </summary>
        /// <returns>Returns the stringified value of the name of the underlying <see cref="TraderButtonType">TraderButtonType</see> enum value
        /// <para>If the button element does not exist, returns an empty string</para></returns>
        internal string Type {
            // This comes from the automation ItemType property. Comparisons against the button
            // type use the enum member's name as a string.
            get { return Element.ItemType; }
        }

        /// <summary>Gets a new (and initializes) button element for the currently selected button
        /// </summary>
        /// <returns>Returns a new (and initializes) IButtonElement corresponding to the currently selected button
        /// </returns>
        internal IButtonElement GetButton()
        {
            // Locate.ByElement wraps the element this page object already holds, so no search by
            // id is made. CreateElement is used instead of WaitCreateElement because the element
            // is already known to exist.
            return CreateElement<IButtonElement>(Locate.ByElement(Element));
        }

        /// <summary>Gets a new (and initialized) button element for the selected button's main button area
        /// </summary>
        /// <returns>Returns a new (and initialized) IButtonElement for the selected button's main button area</returns>
        internal IButtonElement GetMainButtonAreaElement()
        {
            // The id is resolved relative to this button's element. Each button's main area can
            // then be told apart even though every button exposes the same automation id.
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("TraderButtonTouchMainButtonArea", ReferenceType.Relative));
        }

        /// <summary>Gets a new element for the selected button's touch context menu section
        /// </summary>
        /// <returns>Returns a new IElement for the selected button's touch context menu section</returns>
        internal IElement GetContextButtonElement()
        {
            // The same automation id is also used by TryGetContextButtonElement and
            // GetTouchModeContextMenuSectionButton. A change to the id in the UI must be made in
            // all three places.
            return WaitCreateElement<IElement>(Locate.ByAutomationId("TraderButtonPageTouchContextMenuSection", ReferenceType.Relative));
        }

        /// <summary>Attempts to get a new element for the selected button's touch context menu section
        /// </summary>
        /// <param name="contextButtonElement">The touch context menu section element</param>
        /// <returns>Returns whether or not the element was able to be retrieved</returns>
        internal bool TryGetContextButtonElement(out IElement contextButtonElement)
        {
            // This is the non-waiting variant. It returns false instead of waiting when the
            // section is absent, so a test can check whether it is present without the wait that
            // WaitCreateElement performs.
            return TryCreateElement<IElement>(Locate.ByAutomationId("TraderButtonPageTouchContextMenuSection", ReferenceType.Relative), out contextButtonElement);
        }

        /// <summary>Gets a new button element for the selected button's touch context menu section
        /// </summary>
        /// <returns>Returns a new IButtonElement for the selected button's touch context menu section</returns>
        internal IButtonElement GetTouchModeContextMenuSectionButton()
        {
            // This finds the same element as GetContextButtonElement, but wraps it as an
            // IButtonElement so that a test can click it.
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("TraderButtonPageTouchContextMenuSection", ReferenceType.Relative));
        }

        /// <summary>Gets a new element of the plus text shown on an empty button
        /// </summary>
        /// <returns>Returns a new ITextElement of the plus text shown on an empty button</returns>
        internal ITextElement GetEmptyButtonPlusText()
        {
            // The plus text is only expected on an empty button. On a configured button this wait
            // fails rather than returning nothing.
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("EmptyButtonPlusText", ReferenceType.Relative));
        }

        /// <summary>Gets a new element of the label text of the selected button
        /// </summary>
        /// <returns>Returns a new ITextElement of the label text of the selected button</returns>
        internal ITextElement GetButtonLabelText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("ButtonLabel", ReferenceType.Relative));
        }

        /// <summary>Gets a new element of the device text of the selected button
        /// </summary>
        /// <returns>Returns a new ITextElement of the device text of the selected button</returns>
        internal ITextElement GetDeviceText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("TraderButtonPageDeviceText", ReferenceType.Relative));
        }

        /// <summary>Gets a new element of the volume slider of the selected button
        /// </summary>
        /// <returns>Returns a new IHorizontalSliderElement of the volume slider of the selected button</returns>
        internal IHorizontalSliderElement GetVolumeSlider()
        {
            return WaitCreateElement<IHorizontalSliderElement>(Locate.ByAutomationId("StandardVolumeSlider", ReferenceType.Relative));
        }

        /// <summary>Gets a new element of the type icon of the selected button
        /// </summary>
        /// <returns>Returns a new IElement of the type icon of the selected button</returns>
        internal IElement GetButtonIconElement()
        {
            // The element is created as an IHorizontalSliderElement but returned as a plain
            // IElement. Callers only get the IElement members, whatever wrapper type is built.
            return WaitCreateElement<IHorizontalSliderElement>(Locate.ByAutomationId("TraderButtonTypeIcon", ReferenceType.Relative));
        }

        /// <summary>Gets a new element of the muted icon of the selected button
        /// </summary>
        /// <returns>Returns a new IElement of the muted icon of the selected button</returns>
        internal IElement GetMutedIconElement()
        {
            // As with the type icon, the element is created with the slider wrapper type and
            // exposed only as an IElement.
            return WaitCreateElement<IHorizontalSliderElement>(Locate.ByAutomationId("TraderButtonPageMutedIcon", ReferenceType.Relative));
        }

        /// <summary>Gets a new element of the content text of the selected button
        /// </summary>
        /// <returns>Returns a new ITextElement of the content text of the selected button</returns>
        internal ITextElement GetButtonContentText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("ButtonContent", ReferenceType.Relative));
        }

        /// <summary>Gets a new element of the box-on label text of the selected button
        /// </summary>
        /// <returns>Returns a new ITextElement of the box-on label text of the selected button</returns>
        internal ITextElement GetBoxOnLabelText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("BoxOnLabel", ReferenceType.Relative));
        }

        /// <summary>Gets a new element of the box-on priority text of the selected CDT-type button
        /// </summary>
        /// <returns>Returns a new ITextElement of the box-on priority text of the selected CDT-type button</returns>
        internal ITextElement GetCdtBoxOnPriorityText()
        {
            // The id is lowercase and uses underscores, unlike the PascalCase ids used elsewhere.
            // It has to match the automation id exactly as it is written.
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("cdt_boxon_priority", ReferenceType.Relative));
        }

        /// <summary>Gets a new (but uninitialized) element of the AR identifier (e.g. "AR 1") of the selected "activity record" type button
        /// </summary>
        /// <returns>Returns a new (but uninitialized) IElement of the AR identifier of the selected AR-type button</returns>
        internal IElement GetArIdentifierElement()
        {
            // The element is created as an ITextElement but returned as an IElement. A caller that
            // needs the text members must cast it back.
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("TraderButtonActivityRecordIdentifier", ReferenceType.Relative));
        }

        /// <summary>Gets a new (but uninitialized) element representing the notified state border of this button
        /// </summary>
        /// <returns>Returns a new (but uninitialized) IElement representing the notified state border of this button</returns>
        internal IElement GetNotifiedElement()
        {
            // Only the presence of the notify border is located here. Whether the button is in the
            // notified state has to be read from the returned element.
            return WaitCreateElement<IElement>(Locate.ByAutomationId("NotifyBorder", ReferenceType.Relative));
        }

        /// <summary>Gets a new (but uninitialized) element of the extension number of the selected intercom-type button
        /// </summary>
        /// <returns>Returns a new (but uninitialized) IElement of the extension number of the selected intercom-type button</returns>
        internal ITextElement GetExtensionNumberText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("Extension", ReferenceType.Relative));
        }

        /// <summary>Gets a new (but uninitialized) element of the instance id of the selected intercom-type button
        /// </summary>
        /// <returns>Returns a new (but uninitialized) IElement of the instance id of the selected intercom-type button</returns>
        internal ITextElement GetInstanceIdText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("Instance", ReferenceType.Relative));
        }

        /// <summary>Gets a new element of the current privacy setting of the selected CDT-type button
        /// </summary>
        /// <returns>Returns a new ITextElement of the current privacy setting of the selected CDT-type button</returns>
        internal ITextElement GetCdtPrivacyText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("cdt_privacy", ReferenceType.Relative));
        }

        /// <summary>Gets a new element of the current priority setting of the selected CDT-type button
        /// </summary>
        /// <returns>Returns a new ITextElement of the current priority setting of the selected CDT-type button</returns>
        internal ITextElement GetCdtPriorityText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("cdt_priority", ReferenceType.Relative));
        }

        /// <summary>Gets a new element of the receive call state text of the selected button
        /// </summary>
        /// <returns>Returns a new ITextElement of the receive call state text of the selected button</returns>
        internal ITextElement GetReceiveCallStateText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("ReceiveCallStateText", ReferenceType.Relative));
        }

        /// <summary>Gets a new element of the current priority setting of the selected intercom-type button
        /// </summary>
        /// <returns>Returns a new ITextElement of the current priority setting of the selected intercom-type button</returns>
        internal ITextElement GetIntercomPriorityText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("intercom_priority", ReferenceType.Relative));
        }

        /// <summary>Gets a new element of the current priority setting of the selected PBX line appearance button
        /// </summary>
        /// <returns>Returns a new ITextElement of the current priority setting of the selected PBX line appearance button</returns>
        internal ITextElement GetPbxLineAppearancePriorityText()
        {
            // This method is named for PBX line appearance buttons, but the automation id it looks
            // up is "c2c_priority".
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("c2c_priority", ReferenceType.Relative));
        }

        /// <summary>Gets a new (but uninitialized) element of the current privacy setting of the selected ringdown-type button
        /// </summary>
        /// <returns>Returns a new (but uninitialized) IElement of the current privacy setting of the selected ringdown-type button</returns>
        internal ITextElement GetRingDownPrivacyText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("ringdown_privacy", ReferenceType.Relative));
        }

        /// <summary>Gets a new (but uninitialized) element of the current priority setting of the selected ringdown-type button
        /// </summary>
        /// <returns>Returns a new (but uninitialized) IElement of the current priority setting of the selected ringdown-type button</returns>
        internal ITextElement GetRingDownPriorityText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("ringdown_priority", ReferenceType.Relative));
        }

        /// <summary>Gets a new (but uninitialized) element of the current priority setting of the selected shoutdown-type button
        /// </summary>
        /// <returns>Returns a new (but uninitialized) IElement of the current priority setting of the selected shoutdown-type button</returns>
        internal ITextElement GetShoutDownPriorityText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("shoutdown_priority", ReferenceType.Relative));
        }

        /// <summary>Gets a new element of the hold timer text of the selected button
        /// </summary>
        /// <returns>Returns a new ITextElement of the hold timer text of the selected button</returns>
        internal ITextElement GetHoldTimerText()
        {
            // Like the other Wait lookups, this waits for the element to appear. It is meant to be
            // used when the timer is expected to be shown.
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("HoldTimer", ReferenceType.Relative));
        }

        /// <summary>Attempts to get a new (but uninitialized) element of the TRIP button context menu
        /// </summary>
        /// <param name="element">The TRIP button's implementation of the information window <see cref="ITextElement">text element</see>
        /// <para>If the element does not exist, returns null</para>
        /// </param>
        /// <returns>Returns whether or not the element was able to be retrieved</returns>
        internal bool TryGetContextPanelElement(out ITextElement element)
        {
            // Unlike every other lookup here, this one searches with ReferenceType.Absolute rather
            // than Relative. The context menu is therefore found without anchoring to this
            // button's element, so when several buttons exist, the menu returned is whichever one
            // the locator matches from its absolute root.
            return TryCreateElement<ITextElement>(Locate.ByAutomationId("TraderButtonContextMenu", ReferenceType.Absolute), out element);
        }

        /// <summary>Gets a new (and initialized) settings page on the currently selected button
        /// </summary>
        internal TraderButtonSettingsPageBase GetTraderButtonSettingsPageBase()
        {
            // The settings page is built only from WindowElement, not from this button's Element.
            // It reflects whatever settings page the window currently shows, so the settings view
            // should already be open for this button before this is called. The declared return
            // type is the base class, while the object created is the derived
            // TraderButtonSettingsPage.
            return new TraderButtonSettingsPage(WindowElement);
        }
    }
}
