/*
 * Declares soft relogin from a query and content, a log-off call, and auth-token invalid state
 * with a change event.
 */
using System;

namespace DrameNix.Common.Components.Core
{
    public interface ISoftLoginService
    {
        void RequestSoftRelogin(string query, string content);
        void LogOff();
        bool IsReloginRequired { get; set; }
        event Action<AuthTokenInvalidChangedEventArgs> AuthTokenInvalidChanged;
        bool IsAuthTokenInvalid { get; }
    }
}
