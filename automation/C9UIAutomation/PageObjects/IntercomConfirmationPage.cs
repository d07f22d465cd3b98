/*
 * Drives the confirmation step of button creation: setting and reading the label, choosing a page
 * from an auto-complete list, and confirming or cancelling. Page entries are matched by the text
 * of a PageItemPage wrapped around each list element. Create clicks OK and takes its result from
 * the trader window's notification.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DrameNix.Common.Automation;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class IntercomConfirmationPage : IntercomConfirmationPageBase, IIntercomConfirmationPage
    {
        internal IntercomConfirmationPage(IWindowElement windowElement) : base(windowElement) { }

        public bool IsOkButtonEnabled => GetOkButton().Enabled;

        public IIntercomConfirmationPage SetButtonLabel(string label)
        {
            GetButtonLabelText().SetValue(label);
            return this;
        }

        public string GetButtonLabel()
        {
            return GetButtonLabelText().Value;
        }

        public string GetRecipientButtonLabel()
        {
            return GetRecipientButtonLabelText().Text;
        }

        public List<string> GetPageList()
        {
            return GetAutoCompleteTextBox().GetElementList().GetItems().Select(
                element => new PageItemPage(WindowElement, element).GetPageText().Text).ToList();
        }

        public IIntercomConfirmationPage SelectPage(string page)
        {
            GetAutoCompleteTextBox().Select(element => ElementIsPage(element, page));
            return this;
        }

        public string GetSelectedPage()
        {
            return GetAutoCompleteTextBox().GetTextBoxElement().Value;
        }

        public bool IsPageSelectable(string page)
        {
            // A page missing from the list gives null and counts as not selectable, the same as
            // one that is present but disabled.
            var element = GetAutoCompleteTextBox().GetPageElement(elt=> ElementIsPage(elt, page));
            return element != null && element.IsEnabled;
        }

        public void Cancel()
        {
            GetCancelButton().Click();
        }

        /// <summary>
        /// Success needs a notification to appear within the 5000 timeout and its message to
        /// contain "Button added". The method then waits up to 5000 for the notification to go away
        /// and throws if it stays, so a later step does not find a leftover notification. A
        /// notification with other text returns false once it clears.
        /// </summary>
        public bool Create()
        {
            GetOkButton().Click();
            var traderWindowPage = new TraderWindowPage(WindowElement);
            var success = 
                Utils.IsTrueBeforeTimeOut(() => traderWindowPage.HasNotification, 5000, 100) && 
                traderWindowPage.GetNotificationPage().Message.Contains("Button added");
            if (!Utils.IsFalseBeforeTimeOut(() => traderWindowPage.HasNotification, 5000, 100))
            {
                throw new Exception("The notification didn't clear in time");
            }
            return success;
        }

        public void Close()
        {
            GetCloseButton().Click();
        }

        private bool ElementIsPage(IElement element, string page)
        {
            return new PageItemPage(WindowElement, element).GetPageText().Text == page;
        }
    }
}
