// Stands in for ExitFrom, which no part holds: where an exit of the application was asked from,
// as its callers name it.
namespace QuabeVia.Components.Authentication.LoginServices
{
    public enum ExitFrom
    {
        Other,
        LogonView,
        DialogUi,
        Diagnostic,
        UpdateApplication,
        NonRequested,
        RemoteForceLogout,
        IdpTokenExpired,
        ExpiredLogoffTime,
        LogoffFailure,
        LogoffUnexpectedError,
        LogoffWarningTimeOut,
        SharedObjectServerDisconnect,
        VdiClientDisconnect
    }
}
