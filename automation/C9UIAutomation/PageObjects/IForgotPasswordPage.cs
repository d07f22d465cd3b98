/*
 * The forgot-password form: set or read the username, set the email, submit the details, cancel or
 * close.
 */
namespace C9UIAutomation.PageObjects
{
    public interface IForgotPasswordPage : IPageBase
    {
        void SetUsername(string username);
        string GetUsername();
        void SetEmail(string email);
        void SubmitDetails(string username, string password);
        void Cancel();
        void Close();
    }
}
