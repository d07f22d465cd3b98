/*
 * Page object for the message dialog. The window passed in is replaced by the window named
 * C9MessageDialog found inside it, and the dialog root is located within that window. Getters
 * return the dialog's texts, buttons and input controls by automation identifier. Many button
 * getters are aliases that delegate to the OK, Cancel or Submit lookups, so buttons with different
 * roles share one identifier. Multi-line messages are exposed as a lazy sequence of
 * MultiLineMessagePageBase objects, one per matched element.
 */
using System;
using System.Collections.Generic;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    /// <summary>
    /// Represents the page object to control message dialog window.
    /// </summary>
    public class MessageDialogPageBase : PageBase
    {
        /// <summary>
        /// Reads ItemType from the dialog root, so it has a value only after the constructor has
        /// set Element.
        /// </summary>
        internal string Type
        {
            get
            {
                return Element.ItemType;
            }
        }

        /// <summary>
        /// The base constructor receives the dialog window found by GetWindowElement, not the
        /// caller's window, so WindowElement and every lookup below are scoped to the dialog
        /// window.
        /// </summary>
        internal MessageDialogPageBase(IWindowElement windowElement)
            : base(GetWindowElement(windowElement))
        {
            Element = this.WaitCreateElement<IElement>(Locate.ByAutomationId("MessageDialog", ReferenceType.Absolute));
        }

        /// <summary>
        /// Builds a temporary PageBase on the outer window only to search it by name for the dialog
        /// window. The helper is static because the base constructor call runs before this instance
        /// can use its own members.
        /// </summary>
        private static IWindowElement GetWindowElement(IWindowElement windowElement)
        {
            return new PageBase(windowElement).WaitCreateElement<IWindowElement>(Locate.ByName("C9MessageDialog"));
        }

        /// <summary>
        /// The class keeps no fields for controls, and each getter makes its own WaitCreateElement
        /// call every time it is invoked.
        /// </summary>
        internal ITextElement GetMessageTitleText()
        {
            return this.WaitCreateElement<ITextElement>(Locate.ByAutomationId("MessageDialogMessageText"));
        }

        internal ITextElement GetMessageText()
        {
            return this.WaitCreateElement<ITextElement>(Locate.ByAutomationId("MessageDialogMessageText"));
        }

        internal ITextElement GetCountDownSecondsText()
        {
            return this.WaitCreateElement<ITextElement>(Locate.ByAutomationId("MessageDialogCountDownSecondsText"));
        }

        internal IElementList<IElement> GetMultiLineMessageList()
        {
            // Returns all elements that share this identifier as one list, which
            // GetMultiLineMessages wraps item by item.
            return this.WaitCreateElementList<IElement>(Locate.ByAutomationId("MessageDialogMutliLineLessage"));
        }

        /// <summary>
        /// The wrapper gets this dialog's window, so lookups made from it are scoped to the same
        /// dialog window.
        /// </summary>
        internal MultiLineMessagePageBase GetMultiLineMessagePageBase(IElement element)
        {
            return new MultiLineMessagePageBase(WindowElement, element);
        }

        internal IEnumerable<MultiLineMessagePageBase> GetMultiLineMessages()
        {
            // Because this is an iterator, the list is fetched only when enumeration starts, and
            // each new enumeration fetches it again.
            foreach (var element in GetMultiLineMessageList().GetItems())
            {
                yield return GetMultiLineMessagePageBase(element);
            }
        }

        internal IButtonElement GetCancelButton()
        {
            return this.WaitCreateElement<IButtonElement>(Locate.ByAutomationId("MessageDialogCancelButton"));
        }

        internal IButtonElement GetSubmitButton()
        {
            return this.WaitCreateElement<IButtonElement>(Locate.ByAutomationId("MessageDialogSubmitButton"));
        }

        internal IButtonElement GetOkButton()
        {
            return this.WaitCreateElement<IButtonElement>(Locate.ByAutomationId("MessageDialogOkButton"));
        }

        internal IButtonElement GetShutdownButton()
        {
            return this.WaitCreateElement<IButtonElement>(Locate.ByAutomationId("MessageDialogShutdownButton"));
        }

        internal IButtonElement GetYesButton()
        {
            return this.WaitCreateElement<IButtonElement>(Locate.ByAutomationId("MessageDialogYesButton"));
        }

        internal IButtonElement GetNoButton()
        {
            return this.WaitCreateElement<IButtonElement>(Locate.ByAutomationId("MessageDialogNoButton"));
        }

        /// <summary>
        /// Now, Exit, Clear, Leave, Delete, Remove and Continue all resolve to the OK button's
        /// identifier, and Later resolves to Cancel's, so asking for any of them yields the same
        /// element as the underlying getter.
        /// </summary>
        internal IButtonElement GetNowButton()
        {
            return GetOkButton();
        }

        internal IButtonElement GetLaterButton()
        {
            return GetCancelButton();
        }

        internal IButtonElement GetExitButton()
        {
            return GetOkButton();
        }

        internal IButtonElement GetClearButton()
        {
            return GetOkButton();
        }

        internal IButtonElement GetLeaveButton()
        {
            return GetOkButton();
        }

        internal IButtonElement GetDeleteButton()
        {
            return GetOkButton();
        }

        internal IButtonElement GetRemoveButton()
        {
            return GetOkButton();
        }

        /// <summary>
        /// Add and Update both map to the Submit button's identifier.
        /// </summary>
        internal IButtonElement GetAddButton()
        {
            return GetSubmitButton();
        }

        internal IButtonElement GetUpdateButton()
        {
            return GetSubmitButton();
        }

        internal IButtonElement GetContinueButton()
        {
            return GetOkButton();
        }

        internal IButtonElement GetClearOnThisPageButton()
        {
            return this.WaitCreateElement<IButtonElement>(Locate.ByAutomationId("MessageDialogClearOnThisPageButton"));
        }

        internal IButtonElement GetClearOnAllPagesButton()
        {
            return this.WaitCreateElement<IButtonElement>(Locate.ByAutomationId("MessageDialogClearOnAllPagesButton"));
        }

        internal IButtonElement GetReloadButton()
        {
            return this.WaitCreateElement<IButtonElement>(Locate.ByAutomationId("MessageDialogReloadButton"));
        }

        internal IButtonElement GetDismissButton()
        {
            return this.WaitCreateElement<IButtonElement>(Locate.ByAutomationId("MessageDialogDismissButton"));
        }

        internal ITextBoxElement GetInputTextBox()
        {
            return this.WaitCreateElement<ITextBoxElement>(Locate.ByAutomationId("MessageDialogInputTextBox"));
        }

        internal ITextElement GetInputErrorText()
        {
            return this.WaitCreateElement<ITextElement>(Locate.ByAutomationId("MessageDialogInputErrorText"));
        }
         
        /// <summary>
        /// These three getters use identifiers with the DeleteCdtMessageDialog prefix rather than
        /// the MessageDialog prefix above, and they still search within this dialog.
        /// </summary>
        internal ITextElement GetBeforeBoldMessageText()
        {
            return this.WaitCreateElement<ITextElement>(Locate.ByAutomationId("DeleteCdtMessageDialogBeforeBoldMessageText"));
        }

        internal ITextElement GetBoldMessageText()
        {
            return this.WaitCreateElement<ITextElement>(Locate.ByAutomationId("DeleteCdtMessageDialogBoldMessageText"));
        }

        internal ITextElement GetAfterBoldMessageText()
        {
            return this.WaitCreateElement<ITextElement>(Locate.ByAutomationId("DeleteCdtMessageDialogAfterBoldMessageText"));
        }
        
    }
}
