/*
 * Adds an HTTP Basic Authorization header built from a username and password. The
 * username:password text is encoded once at construction, as Latin-1 bytes in Base64.
 */
using System;
using System.Net.Http;
using System.Text;

namespace C9Automation.BackEndApis
{
    public class BasicAuthenticator : IAuthenticator
    {
        private string _encodedCredentials;

        public BasicAuthenticator(string username, string password)
        {
            _encodedCredentials = Convert.ToBase64String(Encoding.GetEncoding("ISO-8859-1").GetBytes(username + ":" + password));
        }
        
        public HttpRequestMessage AuthenticateRequestMessage(HttpRequestMessage requestMessage)
        {
            requestMessage.Headers.Add("Authorization", "Basic " + _encodedCredentials);
            return requestMessage;
        }
    }
}
