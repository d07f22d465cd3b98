// Stands in for LoginStatus, which no part holds: what the user is logged in to, as flags that the
// login steps add (the publisher's append toggles one) and the logoff reads with HasFlag.
namespace QuabeVia.Components.Authentication.LoginServices.LoginSteps
{
    using System;

    [Flags]
    public enum LoginStatus
    {
        LoggedOff = 0,
        LoggedInRest = 1,
        LoggedInGateway = 2,
        LoggedIn = 4
    }
}
