/*
 * A page object for the forgot-password panel, built from the window and the panel element that
 * LoginPage.GetForgotPasswordPage supplies. It fills in the username and email, then submits,
 * cancels or closes.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class ForgotPasswordPage : ForgotPasswordPageBase, IForgotPasswordPage
    {
        public ForgotPasswordPage(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }

        public void SetUsername(string username)
        {
            GetUsernameTextBox().SetValue(username);
        }

        public string GetUsername()
        {
            return GetUsernameTextBox().Value;
        }

        public void SetEmail(string email)
        {
            GetEmailTextBox().SetValue(email);
        }

        /// <summary>
        /// Fills both boxes in order and clicks submit directly, without waiting for the button to
        /// become enabled the way LoginPage.ClickLoginButton does.
        /// </summary>
        public void SubmitDetails(string username, string email)
        {
            GetUsernameTextBox().SetValue(username);
            GetEmailTextBox().SetValue(email);
            GetSubmitButton().Click();
        }

        public void Cancel()
        {
            GetCancelButton().Click();
        }

        public void Close()
        {
            GetCloseButton().Click();
        }
    }
}
