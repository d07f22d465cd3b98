// Stands in for LoginStepResultCode, which no part holds: how a login or log-off step ended, with
// the members that the steps, the strategies and the login manager name. TimedOut is the name the
// single sign-on steps give TimeOut.
namespace QuabeVia.Components.Authentication.LoginServices.LoginSteps
{
    public enum LoginStepResultCode
    {
        Success,
        Failed,
        Cancelled,
        TimeOut,
        TimedOut = TimeOut,
        Unauthorized,
        Retry,
        OtherLogonFailure,
        OtherError
    }
}
