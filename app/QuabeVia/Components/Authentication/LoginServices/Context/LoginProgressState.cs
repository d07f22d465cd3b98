// Stands in for LoginProgressState, which no part holds: the stage of the login the state context
// shows, with the values its callers publish.
namespace QuabeVia.Components.Authentication.LoginServices.Context
{
    public enum LoginProgressState
    {
        None,
        NotLoggedIn,
        Initializing,
        WaitingForLogin,
        LoggingIn,
        Completing,
        LoggedIn,
        Cancelling,
        LoggingOut,
        LoggingOff
    }
}
