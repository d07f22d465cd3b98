/*
 * Holds a refresh token and an access token as plain strings.
 */
namespace DrameNix.Common.Components.Gateway
{
    public class ApiToken
    {
        public string RefreshToken { get; set; }
        public string AccessToken { get; set; }
    }
}
