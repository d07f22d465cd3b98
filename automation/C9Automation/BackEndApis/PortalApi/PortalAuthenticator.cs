/*
 * Adds a bearer token to an outgoing portal request by running a full login and an OAuth2
 * authorization-code exchange with PKCE on every call. Login posts the portal credentials and
 * yields a session token. Generate makes a verifier and its SHA-256 challenge, and
 * GetAuthorizationCode sends the challenge and reads the code from the redirect before confirming
 * it. The three-argument GetAccessToken then trades that code and the verifier for the token. All
 * steps share the one HttpClient built in the constructor, and any step can throw, which the retry
 * loop catches.
 */
using C9Automation.BackEndApis.Domain.Portal;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Threading;
using C9Automation.BackEndApis.View.Login;
using C9Automation.Configuration;
using C9Automation.Tools;
using Newtonsoft.Json;

namespace C9Automation.BackEndApis.PortalApi
{
    /// <summary>
    /// The authenticator for the Portal back end API
    /// </summary>
    public class PortalAuthenticator : IAuthenticator
    {
        /// <summary>
        /// Built once from the "portal" base URI; it is reused by every step of every
        /// authentication.
        /// </summary>
        private readonly HttpClient _httpClient;
        /// <summary>
        /// Kept so the credentials are read again on each request.
        /// </summary>
        private readonly EnvironmentConfig _environmentConfig;

        /// <summary>
        /// <see cref="PortalAuthenticator"/>
        /// </summary>
        /// <param name="environmentConfig"><see cref="EnvironmentConfig"/></param>
        public PortalAuthenticator(EnvironmentConfig environmentConfig)
        {
            _environmentConfig = environmentConfig;

            var baseUri = new ApiSettings(environmentConfig)
                {
                    ApiName = "portal"
                }
                .GetBaseUri();
            _httpClient = HttpClientService.GetHttpClient(baseUri, false);
        }

        /// <inheritdoc />
        public HttpRequestMessage AuthenticateRequestMessage(HttpRequestMessage requestMessage)
        {
            // Credentials are fetched once per request, outside the retry loop, so all attempts
            // use the same ones.
            var portalCredentials = ConfigurationService.GetPortalCredentials(_environmentConfig);
            // There needs to be a retry mechanism here because sometimes the API call to get the authorization code and
            // access tokens return a 401 unauthorized error. Not sure why this happens.
            var retries = 3;
            bool ok;
            do
            {
                try
                {
                    var token = GetAccessToken(portalCredentials);
                    requestMessage.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token.AccessToken);
                    ok = true;
                }
	            catch (Exception)
	            {
                    // Any exception from any step counts as one failed attempt. For example, two
                    // failures followed by a success set the header on the third try. After three
                    // failures the loop ends with retries at 0, and the message is returned
                    // without a header from this method.
                    retries--;
                    ok = false;
	            }
            } while (retries > 0 && !ok);

            return requestMessage;
        }

        private Token GetAccessToken(PortalCredentials portalCredentials)
        {
            // Each time the Portal API is called you will need to authenticate against the back end.
            // The first step sets a session against the back end using your login credentials for
            // the portal and then you need to get an authorization code and then to get an API token
            // from the authorization code.
            var authToken = Login(portalCredentials)
                .Token;
            // A fresh verifier and challenge pair is made for each authentication; the challenge
            // goes to the authorize step and the verifier to the token step.
            var (codeChallenge, codeVerifier) = Generate();
            var authorizationCode = GetAuthorizationCode(authToken, codeChallenge);
            return GetAccessToken(authToken, authorizationCode, codeVerifier);
        }

        private Token GetAccessToken(string authToken, string code, string verifier)
        {
            // redirect_uri must equal the value sent to the authorize endpoint, and code_verifier
            // must be the verifier whose hash was sent as the challenge.
            var body = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("grant_type", "authorization_code"),
                new KeyValuePair<string, string>("code", code),
                new KeyValuePair<string, string>("code_verifier", verifier),
                new KeyValuePair<string, string>("redirect_uri", "c9portal://oauth2")
            };

            var content = new HttpRequestMessage(HttpMethod.Post, "/c9portalws/v3/oauth2/token");
            content.Headers.Add("DORBEDEX-Content-Type", "Portal");
            content.Headers.Authorization = new AuthenticationHeaderValue("Bearer", authToken);
            content.Content = new FormUrlEncodedContent(body);
            content.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
            // The call blocks on Result. A non-success status throws here, which
            // AuthenticateRequestMessage counts as a failed attempt.
            var response = _httpClient.SendAsync(content, new CancellationToken()).Result;
            if (!response.IsSuccessStatusCode)
                throw new Exception($"There was an issue getting the token: {response.StatusCode} {response.ReasonPhrase}");

            // A body that deserializes to null, such as the JSON literal null, throws instead of
            // returning a null token.
            var result = JsonConvert.DeserializeObject<Token>(response.Content.ReadAsStringAsync().Result);
            if (result == null)
                throw new Exception("The OAuth2 token could not be retrieved");

            return result;
        }

        private string GetAuthorizationCode(string authToken, string codeChallenge)
        {
            var queryString = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("v3", "1"),
                new KeyValuePair<string, string>("cmd", "authorize"),
                new KeyValuePair<string, string>("action", "oauth2"),
                new KeyValuePair<string, string>("response_type", "code"),
                new KeyValuePair<string, string>("redirect_uri", "c9portal://oauth2"),
                new KeyValuePair<string, string>("code_challenge", codeChallenge),
                new KeyValuePair<string, string>("code_challenge_method", "S256"),
                new KeyValuePair<string, string>("scope", "USER_PORTAL")
            };

            var autho = new HttpRequestMessage(HttpMethod.Get, "/c9portalws/v3/oauth2/authorize" + queryString.ToQueryString());
            autho.Headers.Add("DORBEDEX-Content-Type", "Portal");
            autho.Headers.Authorization = new AuthenticationHeaderValue("Bearer", authToken);
            var authoResponse = _httpClient.SendAsync(autho, new CancellationToken()).Result;
            // Only a 302 Found counts as success; any other status reaches the final throw.
            if (authoResponse.StatusCode == HttpStatusCode.Found)
            {
                // The code is the text after the last '=' in the redirect's query. For example, a
                // Location query of ?code=abc yields abc.
                var code = authoResponse.Headers.Location.Query.Split('=')
                    .Last();
                // The code is sent back to the oauth2 endpoint, and it is returned only if that
                // call answers 204 NoContent.
                autho = new HttpRequestMessage(HttpMethod.Get, "/c9portalws/v3/oauth2?code=" + code);
                autho.Headers.Add("DORBEDEX-Content-Type", "Portal");
                autho.Headers.Authorization = new AuthenticationHeaderValue("Bearer", authToken);
                authoResponse = _httpClient.SendAsync(autho, new CancellationToken()).Result;
                if (authoResponse.StatusCode == HttpStatusCode.NoContent)
                    return code;

                throw new Exception($"Authorization code was not accepted. Status Code: {authoResponse.StatusCode} {authoResponse.ReasonPhrase}");
            }

            throw new Exception($"Failed to get Authorization code from Location. Status Code: {authoResponse.StatusCode} {authoResponse.ReasonPhrase}");
        }

        /// <summary>
        /// The default of 96 random bytes becomes a 128 character verifier, since 96 bytes give
        /// 128 Base64 characters with no padding.
        /// </summary>
        private static (string challenge, string verifier) Generate(int size = 96)
        {
            using var rngCryptoServiceProvider = RandomNumberGenerator.Create();
            var bytes = new byte[size];
            rngCryptoServiceProvider.GetBytes(bytes);
            // The verifier is the Base64url form of the random bytes.
            var verifier = Base64UrlEncode(bytes);

            var challengeBytes = System.Text.Encoding.UTF8.GetBytes(verifier);
            // The challenge is the Base64url form of the SHA-256 hash of the verifier's UTF-8
            // bytes, matching code_challenge_method S256. The 32-byte hash encodes to 44
            // characters with one '=', which is trimmed to 43.
            var challengeHash = SHA256.Create().ComputeHash(challengeBytes);
            var challenge = Base64UrlEncode(challengeHash);

            return (challenge, verifier);
        }

        private static string Base64UrlEncode(byte[] data)
        {
            var encoded = Convert.ToBase64String(data);

            // Converts standard Base64 into the URL-safe form. For example, the single byte 0xFB
            // encodes as "+w==" and becomes "-w".
            return encoded
                .Replace("+", "-")
                .Replace("/", "_")
                .TrimEnd('=');
        }
        
        private PortalLoginInfoView Login(PortalCredentials portalCredentials)
        {
            var content = new HttpRequestMessage(HttpMethod.Post, "/c9portalws/v3/login");
            var body = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("auth", "YOUR_PORTAL_LOGIN_AUTH_KEY"),
                new KeyValuePair<string, string>("username", portalCredentials.Username),
                new KeyValuePair<string, string>("password", portalCredentials.Password)
            };

            content.Content = new FormUrlEncodedContent(body);
            content.Headers.Add("DORBEDEX-Content-Type", "Portal");
            // Asks for JSON, because the reply is parsed as JSON below.
            content.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            var response = _httpClient.SendAsync(content, new CancellationToken()).Result;
            // Only 200 OK passes; any other status throws.
            if (response.StatusCode != HttpStatusCode.OK)
                throw new Exception($"Login failed. Status Code: {response.StatusCode} {response.ReasonPhrase}");
            
            var loginResponse = JsonConvert.DeserializeObject<PortalResponse<PortalLoginInfoView>>(response.Content.ReadAsStringAsync().Result);
            // Success here means portal status 0, unlike the 200 that PortalResult expects. It
            // also needs at least one Data entry whose inner Data is non-null, and only the first
            // entry is used.
            if (loginResponse != null && loginResponse.Status == 0 && loginResponse.Data?.Count > 0 && loginResponse.Data[0].Data != null)
                return loginResponse.Data[0].Data;

            throw new Exception("Login failed");
        }

        /// <summary>
        /// Maps the token endpoint's JSON reply; of these fields, only AccessToken is read in this
        /// class.
        /// </summary>
        private class Token
        {
            [JsonProperty("access_token")] public string? AccessToken { get; set; }

            [JsonProperty("refresh_token")] public string? RefreshToken { get; set; }

            [JsonProperty("scope")] public string? Scope { get; set; }

            [JsonProperty("token_type")] public string? TokenType { get; set; }

            [JsonProperty("expires_in")] public int? ExpiresIn { get; set; }
        }
    }
}
