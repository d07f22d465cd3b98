/*
 * Page object for the dialog that places a connection button. It picks a target page in an
 * autocomplete box, reports the label and Done-button state, and either confirms or closes the
 * dialog. SelectPage returns the same instance so calls can be chained. Add checks for success
 * through the notification that appears on the trader window.
 */
using System;
using C9UIAutomation.Elements;
using DrameNix.Common.Automation;
using C9UIAutomation;


namespace C9UIAutomation.PageObjects
{
    public class CommunityConnectionsButtonPositionViewPage : CommunityConnectionsButtonPositionViewPageBase,
        ICommunityConnectionsButtonPositionViewPage
    {
        public CommunityConnectionsButtonPositionViewPage(IWindowElement windowElement, IElement element) : base(
            windowElement, element)
        {
        }

        public bool HasButtonLabel
        {
            // A null or whitespace-only label counts as having no label.
            get { return !string.IsNullOrWhiteSpace(GetButtonLabelTextBox().Value); }
        }

        public bool DoneButtonEnabled
        {
            get { return GetDoneButton().Enabled; }
        }

        public ICommunityConnectionsButtonPositionViewPage SelectPage(string page)
        {
            GetPageAutoCompleteTextBox().Select(t => PageEquals(t, page));

            return this;
        }

        public ICommunityConnectionsButtonPositionViewPage SelectPage(int pageNumber)
        {
            // The number is turned into its display text before matching; for example, 3 becomes
            // "Page 3".
            GetPageAutoCompleteTextBox().Select(t => PageEquals(t, string.Format("Page {0}", pageNumber)));
            return this;
        }

        public bool Add()
        {
            GetDoneButton().Invoke();

            var tradersPage = new TraderWindowPage(WindowElement);

            // The result is true only if a notification appears within the timeout and its message
            // contains "Button added". The && means the message is not read when no notification
            // shows.
            bool foundNotificationAfterAdd = Utils.IsTrueBeforeTimeOut(() => tradersPage.HasNotification, 5000) &&
                                             tradersPage.GetNotificationPage().Message.Contains("Button added");

            // Throws unless the notification is gone within the timeout, so the caller does not
            // continue while it is still shown.
            if (!Utils.IsFalseBeforeTimeOut(() => tradersPage.HasNotification, 5000))
            {
                throw new Exception("The notification didn't clear in time");
            }

            return foundNotificationAfterAdd;
        }

        public void Close()
        {
            GetCloseButton().Invoke();
        }
    }
}
