/*
 * Page object for one call well entry: it wraps the element handed in by the caller and turns
 * automation ids into typed button, toggle, slider and text handles through the inherited
 * WaitCreateElement, TryWaitCreateElement and TryCreateElement helpers. The Get... methods look an
 * element up unconditionally. The capability methods further down first test which ICallWellHas...
 * interfaces the runtime type implements, and throw when none fits. A concrete page class
 * therefore declares which controls it has by the interfaces it implements.
 * GetElementAsButtonElement locates by the wrapped element itself, the two context menu lookups
 * use ReferenceType.Absolute, and every other lookup uses ReferenceType.Relative.
 */
using System;
using DrameNix.Common.Automation;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    /// <summary>
    /// Both constructor arguments go to PageBase unchanged. The capability checks below test the
    /// runtime type, so their outcome depends on which ICallWellHas... interfaces the concrete
    /// class implements.
    /// </summary>
    public class CallWellContentPageBase : PageBase, ICallWellContentPageBase
    {
        public CallWellContentPageBase(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }

        /// <summary>
        /// Type and Status are evaluated from the wrapped element on every access; nothing is
        /// cached in this class.
        /// </summary>
        internal string Type => Element.ItemType;

        internal string Status => Element.ItemStatus;

        /// <summary>
        /// Locates by the wrapped element itself rather than by an automation id, yielding a button
        /// handle over the same element this page wraps.
        /// </summary>
        internal IButtonElement GetElementAsButtonElement()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByElement(Element));
        }

        internal IElement GetCompositePanelElement()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("CallWellPageCompositePanel", ReferenceType.Relative));
        }

        internal IButtonElement GetCompositeNextButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("CallWellPageCompositeNextButton", ReferenceType.Relative));
        }

        internal IButtonElement GetCompositePreviousButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("CallWellPageCompositePreviousButton", ReferenceType.Relative));
        }

        internal ITextElement GetButtonLabelText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("ButtonLabel", ReferenceType.Relative));
        }

        internal ITextElement GetButtonContentText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("CallWellPageButtonContentText", ReferenceType.Relative));
        }

        internal ITextElement GetFarEndNameText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("CallWellPageFarEndNameText", ReferenceType.Relative));
        }

        internal ITextElement GetDurationText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("Duration", ReferenceType.Relative));
        }

        internal ITextElement GetReceiveCallStateText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("ReceiveCallStateText", ReferenceType.Relative));
        }

        internal IButtonElement GetReleaseButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("CallWellRelease", ReferenceType.Relative));
        }

        internal IButtonElement GetHoldButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("CallWellHold", ReferenceType.Relative));
        }

        internal IButtonElement GetResumeButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("CallWellResume", ReferenceType.Relative));
        }

        internal IButtonElement GetSignalButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("CallWellSignal", ReferenceType.Relative));
        }

        internal IToggleButtonElement GetMuteToggleButton()
        {
            return WaitCreateElement<IToggleButtonElement>(
                Locate.ByAutomationId("CallWellMute", ReferenceType.Relative));
        }

        /// <summary>
        /// Uses the same automation id, CallWellLegMuteToggleButton, as
        /// CallWellLegRowPageBase.GetMuteToggleButton, but is called on the call well page rather
        /// than on a leg row page.
        /// </summary>
        internal IToggleButtonElement GetLeg1MuteToggleButton()
        {
            return WaitCreateElement<IToggleButtonElement>(
                Locate.ByAutomationId("CallWellLegMuteToggleButton", ReferenceType.Relative));
        }

        internal IHorizontalSliderElement GetVolumeSlider()
        {
            return WaitCreateElement<IHorizontalSliderElement>(
                Locate.ByAutomationId("CallWellPageVolumeSlider", ReferenceType.Relative));
        }

        internal IToggleButtonElement GetRecordOnDemandToggleButton()
        {
            return WaitCreateElement<IToggleButtonElement>(
                Locate.ByAutomationId("CallWellRecordingOnDemandToggle", ReferenceType.Relative));
        }

        /// <summary>
        /// Transfer hold, conference hold and plain hold each have their own automation id:
        /// CallWellTransferHold, CallWellConfHold and CallWellHold.
        /// </summary>
        internal IButtonElement GetHoldForTransferButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("CallWellTransferHold", ReferenceType.Relative));
        }

        internal IButtonElement GetHoldConferenceButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("CallWellConfHold", ReferenceType.Relative));
        }

        internal IButtonElement GetCompleteConferenceButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("CompleteConference", ReferenceType.Relative));
        }

        internal IButtonElement GetCompleteTransferButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("CompleteTransfer", ReferenceType.Relative));
        }

        /// <summary>
        /// Shares the CompleteTransfer id with GetCompleteTransferButton. This form reports the
        /// outcome through its bool result, and the element type is taken from the out parameter.
        /// </summary>
        internal bool TryGetCompleteTransferButton(out IButtonElement element)
        {
            return TryWaitCreateElement(Locate.ByAutomationId("CompleteTransfer", ReferenceType.Relative), out element);
        }

        internal IButtonElement GetDialTonePopupButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("CallWellPageDialTonePopupButton", ReferenceType.Relative));
        }

        internal IButtonElement GetIntercomPopupButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("CallWellPageIntercomPopupButton", ReferenceType.Relative));
        }

        internal ITextElement GetExtensionText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("Extension", ReferenceType.Relative));
        }

        internal ITextElement GetInstanceText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("Instance", ReferenceType.Relative));
        }

        internal ITextElement GetConferenceOrTransferText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("CallWellPageConferenceOrTransferText", ReferenceType.Relative));
        }

        internal ITextElement GetCallerLabelText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("CallerLabel", ReferenceType.Relative));
        }

        internal IButtonElement GetDialToneToggleDialPadButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("CallWellConfToggleDialPad", ReferenceType.Relative));
        }

        internal IToggleButtonElement GetConferenceMuteToggleButton()
        {
            return WaitCreateElement<IToggleButtonElement>(Locate.ByAutomationId("CallWellConfMute", ReferenceType.Relative));
        }

        internal ITextElement GetAppearanceInstanceLabelText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("CallWellPageAppearanceInstanceLabel", ReferenceType.Relative));
        }

        internal ITextElement GetNumberText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("CallWellPageNumber", ReferenceType.Relative));
        }

        internal ITextElement GetLabelText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("CallWellPageLabelText", ReferenceType.Relative));
        }

        internal ITextElement GetFarEndNumberText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("CallWellPageFarEndNumberText", ReferenceType.Relative));
        }

        internal IButtonElement GetEndUnsupervisedConferenceButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("CallWellPageEndUnsupervisedConferenceButton", ReferenceType.Relative));
        }

        internal IToggleButtonElement GetDialLegListToggleButton()
        {
            return WaitCreateElement<IToggleButtonElement>(Locate.ByAutomationId("ToggleLegList", ReferenceType.Relative));
        }

        /// <summary>
        /// The first locator names the list container and the second names the items inside it. The
        /// item id is the same CallWellActivityRecordIdentifier that GetArIdentifierElement looks
        /// up for a single element.
        /// </summary>
        internal IElementList<IElement> GetConferenceLegList()
        {
            return WaitCreateElementList<IElement>(Locate.ByAutomationId("CallWellPageLegList", ReferenceType.Relative), Locate.ByAutomationId("CallWellActivityRecordIdentifier", ReferenceType.Relative));
        }

        /// <summary>
        /// Each resume control has its own automation id. CdtResume here is distinct from
        /// CallWellResume in GetResumeButton and from ToggleConfResume in
        /// GetResumeFromTransferOrConferenceHoldButton.
        /// </summary>
        internal IButtonElement GetCdtResumeButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("CdtResume", ReferenceType.Relative));
        }

        internal IButtonElement GetResumeFromTransferOrConferenceHoldButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("ToggleConfResume", ReferenceType.Relative));
        }

        internal IButtonElement GetTransferConferenceLeg1ResumeButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("CallWellTransferConfLeg1Resume", ReferenceType.Relative));
        }

        /// <summary>
        /// The underlying connection getters use a separate set of ids from GetFarEndNumberText,
        /// GetFarEndNameText and GetAppearanceInstanceLabelText above.
        /// </summary>
        internal ITextElement GetUnderlyingConnectionFarEndNumberText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("CallWellPageUnderlyingConnectionFarEndNumber", ReferenceType.Relative));
        }

        internal ITextElement GetUnderlyingConnectionFarEndNameText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("CallWellPageUnderlyingConnectionFarEndName", ReferenceType.Relative));
        }

        internal ITextElement GetUnderlyingConnectionAppearanceInstanceLabel()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("CallWellPageUnderlyingConnectionAppearanceInstanceLabel", ReferenceType.Relative));
        }

        internal IElement GetIsTalkerElement()
        {
            return WaitCreateElement<IElement>(Locate.ByAutomationId("HootIsTalker", ReferenceType.Relative));
        }

        internal IElement GetConferenceTypeElement()
        {
            return WaitCreateElement<IElement>(Locate.ByAutomationId("ConferenceType", ReferenceType.Relative));
        }

        /// <summary>
        /// Calls TryCreateElement rather than the TryWaitCreateElement used for the complete
        /// transfer button. It uses an absolute reference with the same id as
        /// GetContextMenuElement, and the bool tells whether the element was obtained.
        /// </summary>
        internal bool TryGetContextPanelElement(out ITextElement element)
        {
            return TryCreateElement(Locate.ByAutomationId("TraderButtonContextMenu", ReferenceType.Absolute), out element);
        }

        internal IElement GetContextMenuElement()
        {
            return WaitCreateElement<IElement>(Locate.ByAutomationId("TraderButtonContextMenu", ReferenceType.Absolute));
        }

        /// <summary>
        /// Builds a new panel page from the window passed in, not from this page's WindowElement,
        /// and performs no lookup of its own. GetTraderButtonContextMenuPanelPage at the end does
        /// the same for the TraderButtonContextPanelPage type.
        /// </summary>
        internal TraderButtonContextPanelPageBase GetTraderButtonContextMenuPanelPageBase(IWindowElement element)
        {
            return new TraderButtonContextPanelPageBase(element);
        }

        /// <summary>
        /// Looks the element up as a text element but hands it back only as IElement.
        /// </summary>
        internal IElement GetArIdentifierElement()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("CallWellActivityRecordIdentifier", ReferenceType.Relative));
        }

        /// <summary>
        /// ICallWellHasMuteToggleButton is checked before ICallWellHasConferenceMuteToggleButton. A
        /// well implementing both gets CallWellMute, one with only the conference interface gets
        /// CallWellConfMute, and one with neither throws.
        /// </summary>
        internal IToggleButtonElement MuteButton()
        {
            if (this is ICallWellHasMuteToggleButton) return GetMuteToggleButton();
            if (this is ICallWellHasConferenceMuteToggleButton) return GetConferenceMuteToggleButton();
            throw new Exception("Call Well does not have a mute button");
        }

        /// <summary>
        /// The accessors from here on follow one pattern. If the runtime type implements the
        /// matching ICallWellHas... interface, the accessor delegates to its Get... method.
        /// Otherwise it throws a plain Exception whose message names the missing control.
        /// </summary>
        internal IButtonElement HoldButton()
        {
            if (this is ICallWellHasHoldButton) return GetHoldButton();
            throw new Exception("Call Well does not have a hold button");
        }

        internal IButtonElement HoldForTransferButton()
        {
            if (this is ICallWellHasTransferHoldButton) return GetHoldForTransferButton();
            throw new Exception("Call Well does not have a transfer hold button");
        }
        
        internal IToggleButtonElement ShowLegListButton()
        {
            if (this is ICallWellHasDialLegListToggleButton) return GetDialLegListToggleButton();
            throw new Exception("Call Well does not have a Leg List Toggle Button.");
        }

        internal IButtonElement HoldForConferenceButton()
        {
            if (this is ICallWellHasHoldConferenceButton) return GetHoldConferenceButton();
            throw new Exception("Call Well does not have a conference hold button");
        }

        internal IButtonElement SignalButton()
        {
            if (this is ICallWellHasSignalButton) return GetSignalButton();
            throw new Exception("Call Well does not have a Signal button");
        }

        /// <summary>
        /// Gated on ICallWellHasResumeConferenceButton, and returns the ToggleConfResume button
        /// that the getter name ties to both transfer and conference hold.
        /// </summary>
        internal IButtonElement ResumeFromTransferOrConferenceHoldButton()
        {
            if (this is ICallWellHasResumeConferenceButton) return GetResumeFromTransferOrConferenceHoldButton();
            throw new Exception("Call Well does not have a resume conference button");
        }

        internal IButtonElement CompleteConferenceButton()
        {
            if (this is ICallWellHasCompleteConferenceButton) return GetCompleteConferenceButton();
            throw new Exception("Call Well does not have a complete conference button");
        }

        internal IButtonElement CompleteTransferButton()
        {
            if (this is ICallWellHasCompleteTransferButton) return GetCompleteTransferButton();
            throw new Exception("Call Well does not have a complete transfer button");
        }
        
        /// <summary>
        /// Returns the try lookup's result only when ICallWellHasCompleteTransferButton is
        /// implemented; without it the method throws instead of returning false. A false result
        /// therefore means the well declares the button but the lookup did not obtain it.
        /// </summary>
        internal bool CanCompleteTransferButton(out IButtonElement element)
        {
            if (this is ICallWellHasCompleteTransferButton) return TryGetCompleteTransferButton(out element);
            throw new Exception("Call Well does not have a complete transfer button");
        }

        internal IButtonElement ResumeButton()
        {
            if (this is ICallWellHasResumeButton) return GetResumeButton();
            throw new Exception("Call Well does not have a resume button");
        }

        internal IButtonElement ReleaseButton()
        {
            if (this is ICallWellHasReleaseButton) return GetReleaseButton();
            throw new Exception("Call Well does not have a release button");
        }

        /// <summary>
        /// Like GetTraderButtonContextMenuPanelPageBase, this builds its page from the given window
        /// with no lookup.
        /// </summary>
        internal TraderButtonContextPanelPage GetTraderButtonContextMenuPanelPage(IWindowElement element)
        {
            return new TraderButtonContextPanelPage(element);
        }
    }
}
