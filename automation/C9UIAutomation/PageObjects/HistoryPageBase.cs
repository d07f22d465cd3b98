/*
 * Finds the controls of the call history page. These are the call-forwarding mode and history tab
 * radio buttons, the type, extension and status filters, the search box, the clear and close
 * buttons, the result grid and the two-minute recording playback controls. Every finder repeats
 * its lookup on each call. Most finders look up a relative automation id; the multi-combo popup is
 * the one found by class name.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class HistoryPageBase : PageBase
    {
        #region Child Elements

        internal IRadioButtonElement GetClickToCallCallForwardingRadioButton()
        {
            return WaitCreateElement<IRadioButtonElement>(Locate.ByAutomationId("CallHistoryPageC2CCallForwardButton", ReferenceType.Relative));
        }

        internal IRadioButtonElement GetCloudDialToneCallForwardingRadioButton()
        {
            return WaitCreateElement<IRadioButtonElement>(Locate.ByAutomationId("CallHistoryPageCDTCallForwardButton", ReferenceType.Relative));
        }

        /// <summary>
        /// Returns the radio button element for the history tab, not a page object.
        /// </summary>
        internal IRadioButtonElement GetCallHistorySearchPage()
        {
            return WaitCreateElement<IRadioButtonElement>(Locate.ByAutomationId("CallHistoryHistoryTabRadioButton", ReferenceType.Relative));
        }

        internal IComboBoxElement GetCallTypeFilterComboBox()
        {
            return WaitCreateElement<IComboBoxElement>(Locate.ByAutomationId("CallHistoryTypeFilter", ReferenceType.Relative));
        }

        /// <summary>
        /// Both locators are absolute and work by class name: a Popup container and its CheckBox
        /// items. The items are returned as multi-combo list items.
        /// </summary>
        internal IElementList<IMultiComboBoxListItemElement> GetMultiComboBoxPopUp()
        {
            var popUpLocator = Locate.ByClassName("Popup", ReferenceType.Absolute);
            var listItemLocator = Locate.ByClassName("CheckBox", ReferenceType.Absolute);
            return WaitCreateElementList<IMultiComboBoxListItemElement>(popUpLocator, listItemLocator);
        }

        internal IComboBoxElement GetExtensionFilterComboBox()
        {
            return WaitCreateElement<IComboBoxElement>(Locate.ByAutomationId("CallHistoryExtensionFilterBox", ReferenceType.Relative));
        }

        internal IComboBoxElement GetStatusComboBox()
        {
            return WaitCreateElement<IComboBoxElement>(Locate.ByAutomationId("HistoryCallStatusFilterBox", ReferenceType.Relative));
        }

        internal IButtonElement GetClearHistoryButtonElement()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("ClearCallHistoryBtn", ReferenceType.Relative));
        }

        /// <summary>
        /// Uses the same automation id as GetClearHistoryButtonElement, but reports through its
        /// return value whether the button was found, with the element placed in the out parameter.
        /// </summary>
        internal bool TryGetClearHistoryButtonElement(out IButtonElement element)
        {
            return TryWaitCreateElement(Locate.ByAutomationId("ClearCallHistoryBtn", ReferenceType.Relative), out element);
        }

        internal IButtonElement GetCloseButtonElement()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("CallHistoryCloseButton", ReferenceType.Relative));
        }

        /// <summary>
        /// Shares the "CallHistoryGrid" id with GetScrollViewer; this finder returns the grid as a
        /// plain element.
        /// </summary>
        internal IElement GetResultPanelElement()
        {
            return WaitCreateElement<IElement>(Locate.ByAutomationId("CallHistoryGrid", ReferenceType.Relative));
        }

        internal ITextBoxElement GetSearchTextBox()
        {
            return WaitCreateElement<ITextBoxElement>(Locate.ByAutomationId("HistorySearchBox", ReferenceType.Relative));
        }

        // 2 Minute Recording
        internal IButtonElement GetTwoMinutePlayButton()
        {
            // This finder and the stop, rewind, elapsed-time and time-left finders below serve the
            // two-minute recording playback.
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("CallHistoryTwoMinutePlayButton", ReferenceType.Relative));
        }

        internal IButtonElement GetTwoMinuteStopButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("CallHistoryTwoMinuteStopPlaybackButton", ReferenceType.Relative));
        }

        internal IButtonElement GetTwoMinuteRewindPlayButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("CallHistoryTwoMinuteRewindPlaybackButton", ReferenceType.Relative));
        }

        internal ITextElement GetTwoMinuteTimeElapsedText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("CallHistoryTwoMinuteTimeElapsed", ReferenceType.Relative));
        }

        internal ITextElement GetTwoMinuteTimeLeftText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("CallHistoryTwoMinuteTimeLeft", ReferenceType.Relative));
        }

        internal bool TryGetTwoMinutePlaybackControlElement(out IElement element)
        {
            // Lets a caller test whether the playback control is present, reporting the result
            // through the return value.
            return this.TryWaitCreateElement(Locate.ByAutomationId("CallHistoryTwoMinutePlaybackControl", ReferenceType.Relative), out element);
        }

        internal IListBoxElement GetScrollViewer()
        {
            // Finds the same grid element as GetResultPanelElement, typed here as a list box.
            return WaitCreateElement<IListBoxElement>(Locate.ByAutomationId("CallHistoryGrid", ReferenceType.Relative));
        }

        #endregion

        /// <summary>
        /// No lookup happens at construction; the caller provides both the window and the page
        /// element.
        /// </summary>
        public HistoryPageBase(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }
    }
}
