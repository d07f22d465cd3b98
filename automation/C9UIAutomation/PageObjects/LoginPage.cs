/*
 * A page object for the login screen. It fills in the credentials, submits them, and works out how
 * the login attempt ends. GetLoginStatus combines the window's content type (through
 * TraderWindowPage) with two status flags read from ItemStatus strings. WaitForLoginResult polls
 * that status twice: first to see the attempt leave Pending, then to see it leave InProgress. It
 * also opens the forgot-password and network-settings panels and wraps them in their own page
 * objects.
 */
using System;
using DrameNix.Common.Automation;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class LoginPage : LoginPageBase, ILoginPage
    {
        public bool IsLoginPending
        {
            // The ItemStatus string is parsed with bool.Parse, which throws if it is not "True" or
            // "False" (in any case). GetLoginStatus relies on that throw to notice the element has
            // gone.
            get { return bool.Parse(Element.ItemStatus); }
        }

        public bool HasErrorMessage
        {
            // Any failure, whether the message element can't be found or its status isn't a
            // boolean string, counts as no error message, so this getter never throws.
            get
            {
                try
                {
                    return bool.Parse(GetMessageText().ItemStatus);
                }
                catch
                {
                    return false;
                }
            }
        }

        public LoginPage(IWindowElement windowElement) : base(windowElement)
        {
        }

        /// <summary>
        /// These probes use the Try locators, so a missing button gives false rather than an
        /// exception.
        /// </summary>
        public bool HasLoginButton()
        {
            IElement elem;
            return TryGetSubmitLoginButton(out elem);
        }

        public bool HasCancelLoginButton()
        {
            IElement elem;
            return TryGetCancelLoginButton(out elem);
        }

        /// <summary>
        /// Remember-me is set after both text boxes and before the submit, so the submit captures
        /// all three values.
        /// </summary>
        public void Login(string username, string password, bool rememberMe)
        {
            SetUsername(username);
            SetPassword(password);
            SetRememberMe(rememberMe);
            ClickLoginButton();
        }

        public void Login(string username, string password)
        {
            SetUsername(username);
            SetPassword(password);
            ClickLoginButton();
        }

        public void SetUsername(string username)
        {
            ITextBoxElement usernameTextBox = GetUsernameTextBox();
            // Waits up to 120000 ms (two minutes) for the box to become enabled before typing.
            // SetPassword and ClickLoginButton use the same limit and throw the same message on
            // timeout.
            if (!Utils.IsTrueBeforeTimeOut(() => usernameTextBox.Enabled, 120000))
                throw new Exception("Login page timed out");
            usernameTextBox.SetValue(username);
        }

        public string GetUsername()
        {
            return GetUsernameTextBox().Value;
        }

        public void SetPassword(string password)
        {
            ITextBoxElement passwordTextBox = GetPasswordTextBox();
            if (!Utils.IsTrueBeforeTimeOut(() => passwordTextBox.Enabled, 120000))
                throw new Exception("Login page timed out");
            passwordTextBox.SetValue(password);
        }

        public string GetPassword()
        {
            return GetPasswordTextBox().Value;
        }

        public bool IsLoginButtonEnabled()
        {
            return GetSubmitLoginButton().Enabled;
        }

        public void ClickLoginButton()
        {
            IButtonElement submitLoginButton = GetSubmitLoginButton();
            if (!Utils.IsTrueBeforeTimeOut(() => submitLoginButton.Enabled, 120000))
                throw new Exception("Login page timed out");
            submitLoginButton.Invoke();
        }

        public void ClickCancelLoginButton()
        {
            GetCancelLoginButton().Invoke();
        }

        /// <summary>
        /// Calls Check every time, with no compare against the current state first.
        /// </summary>
        public void SetRememberMe(bool rememberMe)
        {
            GetRememberMeCheckBox().Check(rememberMe);
        }

        public bool ReadRememberMe()
        {
            return GetRememberMeCheckBox().Checked;
        }

        public LoginSettingsPage OpenSettingsPage()
        {
            GetSettingsButton().Invoke();
            return GetSettingsPage();
        }

        public LoginSettingsPage GetSettingsPage()
        {
            IElement settingsPage;
            // The panel is looked up after the settings button is pressed; if it can't be found,
            // this throws instead of returning null.
            if (TryGetLoginSettingsPageElement(out settingsPage)) return new LoginSettingsPage(WindowElement, settingsPage);
            throw new Exception("Forgot password not found");
        }

        public LoginStatus GetLoginStatus()
        {
            // The kind of content shown decides the result: the main view means success; the
            // login view means the login screen is still shown.
            var traderWindows = new TraderWindowPage(WindowElement);
            // The rules are: MainView gives Succeeded; in LoginView an error message gives Failed,
            // then a pending flag gives Pending, and otherwise the result is InProgress; any other
            // content type is also InProgress.
            switch (traderWindows.GetTraderWindowContentType())
            {
                case TraderWindowContentType.LoginView:
                    try
                    {
                        if (HasErrorMessage) return LoginStatus.Failed;
                        if (IsLoginPending) return LoginStatus.Pending;
                    }
                    catch (Exception e)
                    {
                        // An exception while reading the flags may mean the window switched away
                        // from the login view partway through. The content type is read again, so
                        // a switch to MainView still counts as Succeeded rather than an error.
                        if (traderWindows.GetTraderWindowContentType() == TraderWindowContentType.MainView)
                            return LoginStatus.Succeeded;
                        throw new Exception("Failed to find an element on the LoginPage", e);
                    }
                    break;
                case TraderWindowContentType.MainView:
                    return LoginStatus.Succeeded;
            }
            return LoginStatus.InProgress;
        }

        public LoginStatus WaitForLoginResult(int timeOutMilliseconds)
        {
            // This first wait has its own fixed 2000 ms limit. Only the second wait uses the
            // caller's timeout. For example, with 30000 the attempt has 2000 ms to leave Pending
            // and then up to 30000 ms to leave InProgress.
            if (!Utils.IsFalseBeforeTimeOut(() => GetLoginStatus() == LoginStatus.Pending, 2000))
                throw new Exception("Login did not start");
            // After the wait, the status is read once more and returned. It can be Succeeded,
            // Failed or even Pending, not just the first value that ended the wait.
            return Utils.IsFalseBeforeTimeOut(() => GetLoginStatus() == LoginStatus.InProgress, timeOutMilliseconds)
                ? GetLoginStatus()
                : throw new Exception($"Login did not complete before time out of {timeOutMilliseconds} milliseconds !!!!");
        }

        public string GetStatusMessage()
        {
            return GetMessageText().Text;
        }

        public IForgotPasswordPage OpenForgotPassword()
        {
            GetForgotPasswordText().Click();
            return GetForgotPasswordPage();
        }

        /// <summary>
        /// Returns the panel only when it can be located and throws otherwise. Use
        /// IsForgotPasswordPageOpened to check without an exception.
        /// </summary>
        public IForgotPasswordPage GetForgotPasswordPage()
        {
            IElement forgotPasswordPage;
            if (TryGetForgotPasswordPageElement(out forgotPasswordPage))
                return new ForgotPasswordPage(WindowElement, forgotPasswordPage);
            throw new Exception("Forgot password not found");
        }

        public bool IsForgotPasswordPageOpened()
        {
            IElement forgotPasswordPage;
            return TryGetForgotPasswordPageElement(out forgotPasswordPage);
        }

        public void ClickCloseButton()
        {
            GetCloseButton().Click();
        }
    }
}
