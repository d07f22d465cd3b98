/*
 * Carries an authentication outcome as settable properties: a username, two tokens, a refresh time
 * and a version.
 */
using DrameNix.Common.Components;
using System;

namespace DrameNix.Common.Components.Gateway
{
    public class AuthenticationResult
    {
        public string Username { get; set; }
        public string AuthToken { get; set; }
        public string SoAuthToken { get; set; }
        public long RefreshTime { get; set; }
        public string Version { get; set; }
    }
}
