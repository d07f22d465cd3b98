/*
 * The confirmation step for an intercom invitation. Set the button label and page, chaining the
 * calls, and read the recipient's label. Then call Create, which returns a bool, or Cancel.
 * IsOkButtonEnabled lets callers check before creating.
 */
using System.Collections.Generic;

namespace C9UIAutomation.PageObjects
{
    public interface IIntercomConfirmationPage
    {
        IIntercomConfirmationPage SetButtonLabel(string label);
        string GetButtonLabel();

        string GetRecipientButtonLabel();

        List<string> GetPageList();
        IIntercomConfirmationPage SelectPage(string page);
        string GetSelectedPage();
        void Cancel();
        bool Create();
        bool IsOkButtonEnabled { get; }

        void Close();
    }
}
