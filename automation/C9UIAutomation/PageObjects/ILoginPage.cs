/*
 * Covers the login screen: credential fields, the remember-me flag, login and cancel buttons, a
 * status message, and links to the settings and forgot-password pages.
 */
namespace C9UIAutomation.PageObjects
{
    public interface ILoginPage : IPageBase
    {
        bool HasErrorMessage { get; }

        /// <summary>
        /// The two-argument overload has no rememberMe parameter, unlike this one, so the caller
        /// does not choose that flag there.
        /// </summary>
        void Login(string username, string password, bool rememberMe);
        void Login(string username, string password);
        void SetRememberMe(bool rememberMe);
        bool ReadRememberMe();
        LoginSettingsPage OpenSettingsPage();
        LoginSettingsPage GetSettingsPage();

        LoginStatus GetLoginStatus();
        /// <summary>
        /// timeOutMilliseconds defaults to 120000, a two-minute wait when no value is passed, and
        /// the result comes back as a LoginStatus.
        /// </summary>
        LoginStatus WaitForLoginResult(int timeOutMilliseconds = 120000);

        void SetUsername(string username);
        string GetUsername();
        void SetPassword(string password);
        string GetPassword();

        bool IsLoginButtonEnabled();
        bool HasLoginButton();
        void ClickLoginButton();

        bool HasCancelLoginButton();
        void ClickCancelLoginButton();
        string GetStatusMessage();

        IForgotPasswordPage OpenForgotPassword();
        IForgotPasswordPage GetForgotPasswordPage();
        bool IsForgotPasswordPageOpened();

        void ClickCloseButton();
    }
}
