// Stands in for ILoginStateContext, which no part holds: the members of LoginStateContextBase that its
// callers use.
namespace QuabeVia.Components.Authentication.LoginServices.Context
{
    using QuabeVia.Components.Authentication.LoginServices.LoginSteps;

    /// <summary>
    /// Through this interface only AllowUsernamePasswordLogin can be assigned; every other value is
    /// read-only, and callers change state through the Set and Calculate methods.
    /// </summary>
    public interface ILoginStateContext
    {
        bool AllowUsernamePasswordLogin { get; set; }
        string DisplayMessage { get; }
        bool IsDisplayMessageError { get; }
        LoginStatus LoginStatus { get; }
        LoginProgressState LoginProgressState { get; }
        bool CanEditUsernamePassword { get; }
        bool CanCancel { get; }
        bool CanLogin { get; }
        bool CanAutoLogin { get; }
        bool ShowLoginOption { get; }
        bool ShowCancelOption { get; }
        /// <summary>
        /// Each setter returns a bool result, while the two Calculate methods take no input and
        /// return nothing.
        /// </summary>
        bool SetDisplayMessage(string displayMessage, bool isErrorMessage);
        bool SetLoginProgressState(LoginProgressState loginProgressState);
        bool SetLoginStatus(LoginStatus loginStatus);
        void CalculateCanLogIn();
        void CalculateCanAutoLogin();
    }
}
