/*
 * Authorizes requests with an OAuth 2 bearer token obtained through a client-credentials grant.
 * AuthenticateRequestMessage calls GetAccessToken, which posts the id, secret and scope as form
 * data to oauth2/token under the base URI taken from the stored credentials' settings. The request
 * goes through the shared client from HttpClientService, and the JSON reply is parsed into Token.
 * A new token is requested on every call.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;

namespace C9Automation.BackEndApis
{
    public class OAuthAuthenticator : IAuthenticator
    {
        /// <summary>
        /// Shape of the token endpoint's JSON reply; the attributes map the snake_case field names
        /// onto these properties.
        /// </summary>
        internal class Token
        {
            [JsonProperty("access_token")] public string AccessToken { get; set; }
            [JsonProperty("token_type")] public string TokenType { get; set; }
            [JsonProperty("expires_in")] public int ExpiresIn { get; set; }
            [JsonProperty("scope")] public string Scope { get; set; }
        }
        
        private readonly OAuthCredentials _oAuthCredentials;
        
        public OAuthAuthenticator(OAuthCredentials oAuthCredentials)
        {
            this._oAuthCredentials = oAuthCredentials;
        }

        private Token GetAccessToken(ApiSettings apiSettings, string id, string secret, string scope)
        {
            var baseUri = apiSettings.GetBaseUri();

            var nvc = new List<KeyValuePair<string,string>>
            {
                new KeyValuePair<string, string>("grant_type", "client_credentials"),
                new KeyValuePair<string, string>("client_id", id),
                new KeyValuePair<string, string>("client_secret", secret),
                new KeyValuePair<string, string>("scope", scope)
            };
            var mediaType = "application/x-www-form-urlencoded";


            var client = HttpClientService.GetHttpClient(baseUri);    
            var acceptHeader = new MediaTypeWithQualityHeaderValue(mediaType);
            // The client is shared per base URI, so the check keeps repeated token requests from
            // stacking duplicate Accept values.
            if (!client.DefaultRequestHeaders.Accept.Contains(acceptHeader))
            {
                client.DefaultRequestHeaders.Accept.Add(acceptHeader);
            }
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, $"{baseUri}" + "oauth2/token")
            {
                Content = new FormUrlEncodedContent(nvc)
            };

            request.Content.Headers.ContentType = new MediaTypeHeaderValue(mediaType);
            HttpResponseMessage tokenResponse = client.SendAsync(request).Result;

            request.Dispose();

            // Any status other than 200, or a body that deserializes to null, ends in the same
            // exception below.
            if (tokenResponse.StatusCode ==  HttpStatusCode.OK)
            {
                var Token = JsonConvert.DeserializeObject<Token>(tokenResponse.Content.ReadAsStringAsync().Result);

                if (Token != null)
                {
                    return Token;
                }      
            }

            throw new Exception("Unable to get access token");
        }


        public virtual HttpRequestMessage AuthenticateRequestMessage(HttpRequestMessage requestMessage)
        {
            var accessToken = GetAccessToken(_oAuthCredentials.ApiSettings, _oAuthCredentials.Id, _oAuthCredentials.Secret,
                _oAuthCredentials.Scope);
         
            // Assigning Authorization replaces any existing value instead of appending a second
            // one.
            requestMessage.Headers.Authorization = new AuthenticationHeaderValue("Bearer",accessToken.AccessToken);
            
            return requestMessage;
        }
    }
}
