/*
 * Fills in the last step of button creation and submits it. The three setters return the page so
 * calls can be chained before Create. Create clicks the create button, then watches the whole
 * trader window for a notification to appear and then clear. Create should be the final call,
 * because it leaves only after the notification has gone.
 */
using System;
using System.Linq;
using System.Windows.Automation;
using DrameNix.Common.Automation;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class CreateButtonConfirmationPage : CreateButtonConfirmationPageBase, ICreateButtonConfirmationPage
    {
        public CreateButtonConfirmationPage(IWindowElement windowElement) : base(windowElement)
        {
        }

        public ICreateButtonConfirmationPage SetNearEndButtonLabel(string buttonLabel)
        {
            GetNearEndButtonLabelTextBox().SetValue(buttonLabel);
            return this;
        }

        public ICreateButtonConfirmationPage SetFarEndButtonLabel(string buttonLabel)
        {
            GetFarEndButtonLabelTextBox().SetValue(buttonLabel);
            return this;
        }

        public ICreateButtonConfirmationPage SetPage(string pageLabel)
        {
            // Picks the autocomplete entry whose name text equals pageLabel with an exact,
            // case-sensitive string comparison.
            GetPageAutoCompleteTextBox().Select(GetItemPage, page => page.GetNameText().Text == pageLabel);
            return this;
        }

        public bool Create()
        {
            GetCreateButton().Invoke();
            var window = new TraderWindowPage(WindowElement);
            // Success needs a notification within 5 s whose message contains "Button added"; if
            // none appears, && short-circuits and the message is never read.
            var success = Utils.IsTrueBeforeTimeOut(() => window.HasNotification, 5000) &&
                   window.GetNotificationPage().Message.Contains("Button added");
            // A further 5 s is allowed for the notification to clear; one that stays throws even
            // when success is true.
            if(!Utils.IsFalseBeforeTimeOut(() => window.HasNotification, 5000))
                throw new Exception("The notification didn't clear in time");
            return success;
        }
    }
}
