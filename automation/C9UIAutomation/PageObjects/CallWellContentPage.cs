/*
 * Wraps one call-well content element in a page object that reads its texts and drives its
 * buttons, volume slider, leg list and context menu. Most readers and actions first test the
 * runtime type for a capability interface such as ICallWellHasLabelText. If it is there, they
 * fetch the matching child element from the base class; if not, they return string.Empty or throw.
 * GetCallWellContentPage reads Type and builds the matching subclass over the same window and
 * element. Those subclasses declare the capability interfaces and override GetData with their own
 * key set. Toggle-style actions read the button's Checked state first, so repeating them leaves
 * the state unchanged, while plain actions click once per call.
 */
using DrameNix.Common.Automation;
using C9UIAutomation.Elements;
using C9UIAutomation.PageObjects;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation;

namespace C9UIAutomation.PageObjects
{
    public class CallWellContentPage : CallWellContentPageBase, ICallWellContentPage, IPageBase, ICallWellContentPageBase, IPageWithButtonContextMenu
    {
        public CallWellType Type
        {
            // Converts the base class's raw type into a CallWellType, and GetCallWellContentPage
            // switches on this value to pick the subclass.
            get { return base.Type.ToCallWellContentType(); }
        }
        public CallWellState State
        {
            get
            {
                // The state is derived from the status text together with Type, so the mapping
                // takes the well type into account as well as the status.
                return base.Status.ToCallWellState(Type);
            }
        }
        public string Status
        {
            // Exposes the base status string unchanged, and GetStatus returns this same value.
            get { return base.Status; }
        }
        public string ArIdentifier
        {
            get
            {
                // Read from the ItemStatus automation property of the identifier element, not from
                // any visible text.
                return GetArIdentifierElement().ItemStatus;
            }
        }
        public string Label
        {
            get
            {
                // The checks test the runtime type. On a subclass that declares
                // ICallWellHasLabelText, the plain label wins even if the button label interface
                // is also declared. With neither interface the result is an empty string rather
                // than an exception.
                if (this is ICallWellHasLabelText)
                {
                    return GetLabelText().Text;
                }
                else if (this is ICallWellHasButtonLabelText)
                {
                    return GetButtonLabelText().Text;
                }
                else
                {
                    return string.Empty;
                }
            }
        }
        public string Content
        {
            get
            {
                // Returns an empty string when the type declares no button content text, so
                // GetData overrides can read it without a capability check of their own.
                if (this is ICallWellHasButtonContentText)
                {
                    return GetButtonContentText().Text;
                }
                else
                {
                    return string.Empty;
                }
            }
        }
        public string ReceiveCallState
        {
            get
            {
                if (this is ICallWellHasReceiveCallStateText)
                {
                    return GetReceiveCallStateText().Text;
                }
                else
                {
                    return string.Empty;
                }
            }
        }
        public string Extension
        {
            get
            {
                if (this is ICallWellHasExtensionText)
                {
                    return GetExtensionText().Text;
                }
                else
                {
                    return string.Empty;
                }
            }
        }
        public string Instance
        {
            get
            {
                if (this is ICallWellHasInstanceText)
                {
                    return GetInstanceText().Text;
                }
                else
                {
                    return string.Empty;
                }
            }
        }
        public string UnderlyingConnectionFarEndName
        {
            get
            {
                // The underlying-connection getters mirror the far-end ones but read separate
                // child elements, and CdtCallWellPage reports both sets under distinct GetData
                // keys.
                if (this is ICallWellHasUnderlyingConnectionFarEndNameText)
                {
                    return GetUnderlyingConnectionFarEndNameText().Text;
                }
                else
                {
                    return string.Empty;
                }
            }
        }
        public string UnderlyingConnectionFarEndNumber
        {
            get
            {
                if (this is ICallWellHasUnderlyingConnectionFarEndNumberText)
                {
                    return GetUnderlyingConnectionFarEndNumberText().Text;
                }
                else
                {
                    return string.Empty;
                }
            }
        }
        public string UnderlyingConnectionAppearanceInstanceLabel
        {
            get
            {
                if (this is ICallWellHasUnderlyingConnectionAppearanceInstanceLabelText)
                {
                    return GetUnderlyingConnectionAppearanceInstanceLabel().Text;
                }
                else
                {
                    return string.Empty;
                }
            }
        }
        public string FarEndName
        {
            get
            {
                if (this is ICallWellHasFarEndNameText)
                {
                    return GetFarEndNameText().Text;
                }
                else
                {
                    return string.Empty;
                }
            }
        }
        public string FarEndNumber
        {
            get
            {
                if (this is ICallWellHasFarEndNumberText)
                {
                    return GetFarEndNumberText().Text;
                }
                else
                {
                    return string.Empty;
                }
            }
        }
        public string AppearanceInstanceLabel
        {
            get
            {
                if (this is ICallWellHasAppearanceInstanceLabelText)
                {
                    return GetAppearanceInstanceLabelText().Text;
                }
                else
                {
                    return string.Empty;
                }
            }
        }
        public string ConferenceOrTransfer
        {
            get
            {
                if (this is ICallWellHasConferenceOrTransferText)
                {
                    return GetConferenceOrTransferText().Text;
                }
                else
                {
                    return string.Empty;
                }
            }
        }
        /// <summary>
        /// Method forms of State and Status, for callers that work through the interface methods
        /// rather than the properties.
        /// </summary>
        public CallWellState GetState()
        {
            return State;
        }
        public string GetStatus()
        {
            return Status;
        }

        public bool IsCallMuted
        {
            get
            {
                // The ordinary mute toggle is checked before the conference mute toggle, so a type
                // declaring only the conference one reports that state. A type with neither throws
                // instead of reporting unmuted.
                if (this is ICallWellHasMuteToggleButton)
                {
                    return GetMuteToggleButton().Checked;
                }
                else if (this is ICallWellHasConferenceMuteToggleButton)
                {
                    return GetConferenceMuteToggleButton().Checked;
                }
                else
                {
                    throw new Exception("Call Well does not have a mute button");
                }
            }
        }
        public void MuteLeg1()
        {
            // Clicks only when the leg 1 mute toggle is unchecked, so calling this on an already
            // muted leg does nothing; UnMuteLeg1 is the mirror image.
            var toggleButtonElement = GetLeg1MuteToggleButton();
            if (!toggleButtonElement.Checked)
                toggleButtonElement.Click();
        }

        public void UnMuteLeg1()
        {
            var toggleButtonElement = GetLeg1MuteToggleButton();
            if (toggleButtonElement.Checked)
                toggleButtonElement.Click();
        }
        /// <summary>
        /// Opens the leg list through ShowLegList before reading its rows. It then wraps every row
        /// and returns the first one the predicate accepts, or null when none does.
        /// </summary>
        public ICallWellLegRowPage GetConferenceLegRow(Func<ICallWellLegRowPage,bool> predicate)
        {
            ShowLegList();
            return GetConferenceLegListList().FirstOrDefault(predicate);
        }
        private List<ICallWellLegRowPage> GetConferenceLegListList()
        {
            // Builds a new wrapper for each item on every call, so the list reflects the rows
            // present at that moment.
            var list = new List<ICallWellLegRowPage>();
            foreach (var element in GetConferenceLegList().GetItems())
            {
                list.Add(GetConferenceLegRow(element));
            }
            return list;
        }
        private ICallWellLegRowPage GetConferenceLegRow(IElement element)
        {
            // Each row page shares this page's window element and uses the row element as its
            // root.
            return new CallWellLegRowPage(WindowElement, element);
        }
        public CallWellContentPage(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }
        /// <summary>
        /// Returns an empty dictionary here. Subclasses override it with their own lowercase keys,
        /// which differ between types (for example appearanceinstance versus
        /// appearanceinstancelabel), so callers must match the key set of the concrete page.
        /// </summary>
        public virtual Dictionary<string, string> GetData()
        {
            return new Dictionary<string, string>()
            {
            };
        }

        public int GetVolumeSliderMaximumValue()
        {
            // The capability check comes before MoveToElement, so a well without a slider throws
            // without first moving to the element.
            if (this is ICallWellHasVolumeSlider)
            {
                Element.MoveToElement(); // this is needed to ensure the call well is visible
                return GetVolumeSlider().MaximumValue;
            }
            else
            {
                throw new Exception("Call Well does not have a volume slider");
            }
        }
        public int GetVolumeSliderMinimumValue()
        {
            if (this is ICallWellHasVolumeSlider)
            {
                Element.MoveToElement(); // this is needed to ensure the call well is visible
                return GetVolumeSlider().MinimumValue;
            }
            else
            {
                throw new Exception("Call Well does not have a volume slider");
            }
        }
        public int GetVolumeSliderValue()
        {
            if (this is ICallWellHasVolumeSlider)
            { 
                Element.MoveToElement(); // this is needed to ensure the call well is visible
                return GetVolumeSlider().Value;
            }
            else
            {
                throw new Exception("Call Well does not have a volume slider");
            }
        }
        /// <summary>
        /// Keyboard is the default control type. The mouse-click and mouse-drag helpers below only
        /// pass PointerClick or PointerDrag to this method, so all three share the capability check
        /// and the move to the element.
        /// </summary>
        public void SetVolumeSliderValue(int value, SliderControlType sliderControlType = SliderControlType.Keyboard)
        {
            if (this is ICallWellHasVolumeSlider)
            {
                Element.MoveToElement(); // this is needed to ensure the call well is visible
                GetVolumeSlider().SetValue(value, sliderControlType);
            }
            else
            {
                throw new Exception("Call Well does not have a volume slider");
            }
        }
        public void SetVolumeSliderValueWithMouseClick(int value)
        {
            SetVolumeSliderValue(value, SliderControlType.PointerClick);
        }
        public void SetVolumeSliderValueWithMouseDrag(int value)
        {
            SetVolumeSliderValue(value, SliderControlType.PointerDrag);
        }
        public void MuteCall()
        {
            // Uses MuteButton rather than the capability-checked mute getters. It clicks only when
            // the toggle is unchecked, so repeated calls keep the call muted.
            var toggleButtonElement = MuteButton();
            if (!toggleButtonElement.Checked)
                toggleButtonElement.Click();
        }
        public void UnmuteCall()
        {
            var toggleButtonElement = MuteButton();
            if (toggleButtonElement.Checked)
                toggleButtonElement.Click();
        }
        public void HoldCall()
        {
            // Unlike the mute and leg-list toggles, the hold, release, signal, resume and complete
            // actions click once per call with no state check, so calling one twice sends two
            // clicks.
            HoldButton().Click();
        }
        public void ShowLegList()
        {
            // Clicks only when the leg list is collapsed, so GetConferenceLegRow can call this
            // without closing a list that is already open.
            if (!ShowLegListButton().Checked)
                ShowLegListButton().Click();
        }
        public void HideLegList()
        {
            if (ShowLegListButton().Checked)
                ShowLegListButton().Click();
        }
        public void HoldForTransfer()
        {
            HoldForTransferButton().Click();
        }
        public void ReleaseCall()
        {
            ReleaseButton().Click();
        }
        public void HoldForConference()
        {
            HoldForConferenceButton().Click();
        }
        public void SignalFarEnd()
        {
            SignalButton().Click();
        }
        public void ResumeFromTransferOrConferenceHold()
        {
            ResumeFromTransferOrConferenceHoldButton().Click();
        }
        public void CompleteConference()
        {
            CompleteConferenceButton().Click();
        }
        public void CompleteTransfer()
        {
            CompleteTransferButton().Click();
        }
        public bool CanCompleteTransfer()
        {
            // Reports only whether the complete-transfer button could be obtained; the element
            // itself is discarded.
            return CanCompleteTransferButton(out var _);
        }
        public void ToggleRecordOnDemand(bool enable = true)
        {
            if (this is ICallWellHasRecordOnDemandToggleButton)
            {
                var rod = GetRecordOnDemandToggleButton();
                // Clicks only when the current state differs from the requested one.
                // ToggleRecordOnDemand(false) therefore switches it off, and repeating a call
                // changes nothing.
                if (rod.Checked != enable)
                    rod.Click();
            }
            else
                throw new Exception("CallWell does not have a RecordOnDemand button");
        }
        public bool IsRecordOnDemandEnabled()
        {
            if (this is ICallWellHasRecordOnDemandToggleButton)
            {
                var rod = GetRecordOnDemandToggleButton();
                return rod.Checked;
            }
            else
                throw new Exception("CallWell does not have a RecordOnDemand button");
        }
        public bool IsContextPanelOpened()
        {
            // False both when the panel element can't be found and when it is found but not
            // displayed.
            return TryGetContextPanelElement(out var contextPanel) && contextPanel.Displayed;
        }
        public ITraderButtonContextPanelPage OpenContextMenu()
        {
            if (this is ICallWellHasContextMenu)
            {
                // Right-clicks only when the panel isn't already showing, so a second call returns
                // the open panel without sending another context click.
                if (!IsContextPanelOpened())
                    ContextClick();
                return GetTraderButtonContextMenuPanelPage(WindowElement).GetContextPanelPage();
            }
            else
                throw new Exception("The button does not have a context menu");
        }
        public ITraderButtonContextPanelPage GetContextMenu()
        {
            if (this is ICallWellHasContextMenu)
            {
                // Unlike OpenContextMenu, this never opens the panel. It throws when the panel is
                // closed, which suits checks that the menu is already showing.
                if (!IsContextPanelOpened())
                    throw new Exception("the context panel is not opened");
                else
                    return GetTraderButtonContextMenuPanelPage(WindowElement).GetContextPanelPage();
            }
            else
                throw new Exception("The button does not have a context menu");
        }
        public void ContextClick()
        {
            // Sends a context click on this well's own element, treated as a button.
            GetElementAsButtonElement().ContextClick();
        }
        internal ICallWellContentPage GetCallWellContentPage()
        {
            // Maps each CallWellType to the page class for that layout, reusing this page's window
            // and element so no new lookup happens. Both leg types map to the Leg1 page classes,
            // and PbxAppearanceRequest maps to PbxCallWellPage. Any type not listed falls to the
            // default and throws.
            switch (Type)
            {
                case CallWellType.CdtAppearanceRequest:
                    return new CdtAppearanceRequestCallWellPage(WindowElement, Element);

                case CallWellType.CdtConnection:
                    return new CdtCallWellPage(WindowElement, Element);

                case CallWellType.CdtConnectionTransferOrConference:
                    return new CdtTransferConferenceCallWellPage(WindowElement, Element);

                case CallWellType.CdtConnectionTransferOrConferenceLeg:
                    return new CdtTransferConferenceLeg1CallWellPage(WindowElement, Element);

                case CallWellType.CdtPairedAppearanceUnsupervised:
                    return new CdtUnsupervisedCallWellPage(WindowElement, Element);

                case CallWellType.CdtBoxOn:
                    return new CdtBoxOnCallWellPage(WindowElement, Element);

                case CallWellType.CallGroup:
                    return new GroupCallWellPage(WindowElement, Element);

                case CallWellType.HootAndHollerNonMulticast:
                    return new NonMultiCastHootCallWellPage(WindowElement, Element);

                case CallWellType.DynamicGroupIntercom:
                    return new DynamicGroupIntercomCallWellPage(WindowElement, Element);

                case CallWellType.SingleEndpointIntercom:
                    return new IntercomCallWellPage(WindowElement, Element);

                case CallWellType.SingleEndpointIntercomRequest:
                    return new IntercomRequestCallWellPage(WindowElement, Element);

                case CallWellType.PbxAppearanceRequest:
                    return new PbxCallWellPage(WindowElement, Element);

                case CallWellType.PbxConferenceOrTransfer:
                    return new PbxTransferConferenceCallWellPage(WindowElement, Element);

                case CallWellType.PbxConferenceOrTransferLeg:
                    return new PbxTransferConferenceLeg1CallWellPage(WindowElement, Element);

                case CallWellType.RingDownIntercom:
                    return new RingDownCallWellPage(WindowElement, Element);

                case CallWellType.UnreliableHootAndHoller:
                    return new ShoutDownCallWellPage(WindowElement, Element);

                default:
                    throw new Exception("Cannot create CallWellContent");
            }
        }
        public string GetCompositePanelText()
        {
            AutomationElement childView;
            var compositePanel = GetCompositePanelElement();

            // Returns an empty string when no TextBlock is found under the composite panel.
            // Otherwise it joins, with no separator, the texts of the TextBlock children under
            // that first TextBlock: children reading "A" and "1" give "A1". A found TextBlock with
            // no such children also yields an empty string.
            if (compositePanel.TryFindChildElement(Locate.ByClassName("TextBlock"), out childView) && childView != null)
            {
                return string.Join("", new Element(childView, WindowElement.InputMode)
                    .FindChildElements(Locate.ByClassName("TextBlock"))
                    .Select(e => new Element(e, WindowElement.InputMode).Text));
            }
            else
            {
                return string.Empty;
            }
        }
    }
}
