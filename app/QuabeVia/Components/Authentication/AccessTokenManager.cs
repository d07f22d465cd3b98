/*
 * Keeps a bearer access token for outgoing HTTP requests by running an OAuth2 authorization-code
 * exchange with PKCE, then refreshing the token on a background loop. InitializeAsync trades the
 * caller's token for an authorization code, and that code for an access and refresh token. It then
 * installs a per-request header handler on the connection provider and starts the refresh loop.
 * The loop and its callers share the current token and two reset events: callers that find the
 * token expired, or that want a forced refresh, set the request event and wait briefly on the
 * response event, which the loop sets after each attempt. A failed refresh falls back to a
 * recovery call. Once the token has expired, a failure stops the manager and asks for log-off or a
 * soft relogin, and StopAsync cancels the loop and awaits it before disposing the events.
 */
using DrameNix.Common.Authentication;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Logging;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Concurrency;
using DrameNix.Common.Models;
using C9Logging.Contracts;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json.Linq;

namespace QuabeVia.Components.Authentication
{
    /// <summary>
    /// Each instance holds one session at a time; calling InitializeAsync again stops a running
    /// session before building a new one.
    /// </summary>
    public class AccessTokenManager : IAccessTokenManager
    {
        private readonly ILogService _logService;
        private readonly IConnectionProvider _connectionProvider;
        private readonly IRestCallService _restCallService;
        private readonly IUserInfoCacheService _userInfoCacheService;
        private readonly ISoftLoginService _softLoginService;
        private readonly ITaskFactory _taskFactory;
        private readonly IBackendConnectivityService _backendConnectivityService;
        /// <summary>
        /// Current token and its absolute UTC expiry. InitializeAsync, the refresh loop and
        /// Invalidate write it, and every request sent while active reads it through
        /// UpdateAuthenticationHeader.
        /// </summary>
        private AccessToken _accessToken;
        /// <summary>
        /// IsActive reads the cancellation of this source as "stopped". Both StopAsync and a
        /// terminal refresh failure in RefreshAccessToken cancel it.
        /// </summary>
        private CancellationTokenSource _tokenRefreshCts;
        private Task _tokenRefreshTask;
        /// <summary>
        /// Handshake between callers and the refresh loop: setting the request event cuts the
        /// loop's scheduled wait short, and the loop sets the response event after each attempt,
        /// whether or not it succeeded. The loop resets both at the end of every iteration.
        /// </summary>
        private ManualResetEventSlim _refreshEventRequest;
        private ManualResetEventSlim _refreshEventResponse;
        /// <summary>
        /// Because this is AsyncLocal, an override set by one of the token calls is seen only by
        /// requests sent from that async flow. Concurrent requests through the same connection
        /// provider keep getting the managed bearer token.
        /// </summary>
        private readonly AsyncLocal<AuthenticationHeaderValue> _authenticationHeaderOverride = new AsyncLocal<AuthenticationHeaderValue>();
        private readonly bool _isDisconnectOnComplianceLoss;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        /// <summary>
        /// Used only in log properties, to show when a token was last obtained.
        /// </summary>
        private DateTime? _lastSuccessfulRefresh = null;

        /// <summary>
        /// Refreshes are scheduled at three quarters of a lifetime: an expires_in of 3600 seconds
        /// gives a 2700-second wait and leaves 900 seconds of margin.
        /// </summary>
        private const double RefreshTimeFraction = 0.75;
        /// <summary>
        /// Put in an override header's Parameter to mean "send no Authorization header", because a
        /// null override already means "no override".
        /// </summary>
        private const string EmptyAuthenticationSentinel = "EmptyAuthSentinel";
        /// <summary>
        /// Pause after every refresh attempt, and the step of the backoff once the token has
        /// expired: 10, 20 and 30 seconds after the first, second and third failure.
        /// </summary>
        internal const int MinimumTokenRefreshIntervalSeconds = 10;
        /// <summary>
        /// Longest time a caller blocks waiting for the loop to answer a refresh request.
        /// </summary>
        internal const int MaximumTokenRefreshWaitTimeSeconds = 5;

        /// <summary>
        /// False before the first successful InitializeAsync, after StopAsync, and after
        /// RefreshAccessToken cancels the source on a terminal failure, even though the source
        /// object then still exists.
        /// </summary>
        public bool IsActive => _tokenRefreshCts != null && !_tokenRefreshCts.IsCancellationRequested;
        public bool IsTokenExpired => IsExpired(_accessToken);

        private bool _pendingLoginLogout;
        public bool PendingLoginLogout
        {
            get => _pendingLoginLogout;
            set
            {
                // Only a change from true to false calls OnRelogin. Assigning the same value
                // again, including the false set in the constructor, does nothing.
                if (_pendingLoginLogout && !value)
                {
                    _backendConnectivityService.OnRelogin();
                }

                _pendingLoginLogout = value;
            }
        }

        public AccessTokenManager(
            ILogService logService,
            IConnectionProvider connectionProvider,
            IRestCallService restCallService,
            IUserInfoCacheService userInfoCacheService,
            ISoftLoginService softLoginService,
            ITaskFactory taskFactory,
            IBackendConnectivityService backendConnectivityService)
        {
            _logService = logService;
            _connectionProvider = connectionProvider;
            _restCallService = restCallService;
            _userInfoCacheService = userInfoCacheService;
            _softLoginService = softLoginService;
            _taskFactory = taskFactory;
            _backendConnectivityService = backendConnectivityService;

            PendingLoginLogout = false;
        }

        /// <summary>
        /// The same code verifier must reach the authorization request as its SHA-256 challenge and
        /// the token request in plain form, so the server can pair the two.
        /// </summary>
        public async Task InitializeAsync(string authToken, CancellationToken cancellationToken)
        {
            if (IsActive)
            {
                await StopAsync();
            }
            // Cleared first so that a failed start does not leave the previous session's token to
            // be served.
            _accessToken = default;

            var codeVerifier = GenerateCodeVerifier();
            var authorizationCode = await GetAuthorizationCode(authToken, codeVerifier, cancellationToken);
            // Any early return leaves the manager inactive with no token.
            // GetAccessToken(CancellationToken) then falls back to the cached login token until a
            // later call succeeds.
            if (authorizationCode == null)
            {
                return;
            }

            var accessTokenResult = await GetAccessToken(authorizationCode, codeVerifier, cancellationToken);
            if (!IsValidTokenResponse(accessTokenResult))
            {
                return;
            }

            // The events and the cancellation source are created only after a token response has
            // been accepted, so IsActive turns true only for a session that has a token.
            _tokenRefreshCts = new CancellationTokenSource();
            _refreshEventRequest = new ManualResetEventSlim();
            _refreshEventResponse = new ManualResetEventSlim();
            _accessToken = FromAccessTokenResponse(accessTokenResult);
            // While the manager is active, the static header is replaced and
            // UpdateAuthenticationHeader supplies the bearer for each request. The refresh loop
            // puts the last token back as the static header when it ends.
            _connectionProvider.SetAuthenticationHeader(String.Empty);
            _connectionProvider.OnHttpRequestSend += UpdateAuthenticationHeader;
            // The loop blocks on event waits, so it runs on a task requested as long-running and
            // waits synchronously on the async loop. It is started last, so it finds the events,
            // the cancellation source and the token already in place.
            _tokenRefreshTask = _taskFactory.StartNew(_ => AccessTokenRefreshLoop(accessTokenResult).Wait(), TaskCreationOptions.LongRunning);
        }

        /// <summary>
        /// Must finish before InitializeAsync builds new state, which is why InitializeAsync awaits
        /// it when a session is active.
        /// </summary>
        public async Task StopAsync()
        {
            if (!IsActive)
            {
                // Already stopped or never started
                return;
            }

            _tokenRefreshCts?.Cancel();
            if (_tokenRefreshTask != null)
                await _tokenRefreshTask;
            // Disposal comes after the await because the loop's finally block resets both events
            // on every iteration, including the last one.
            _tokenRefreshCts?.Dispose();
            _tokenRefreshCts = null;
            _refreshEventRequest?.Dispose();
            _refreshEventResponse?.Dispose();
        }

        /// <summary>
        /// Returns at once while the token is valid. Otherwise it asks the loop for a refresh and
        /// blocks the calling thread for up to five seconds, then returns whatever token is
        /// current, which may still be expired. Cancelling cancellationToken throws
        /// OperationCanceledException out of the wait.
        /// </summary>
        public AccessToken GetAccessToken(CancellationToken cancellationToken)
        {
            if (!IsActive)
            {
                // Inactive but still holding a token, for example after a refresh failure stopped
                // the loop: the last token is returned as it is, expired or not.
                if (!String.IsNullOrEmpty(_accessToken.Token))
                {
                    return _accessToken;
                }
                // Inactive with no managed token: the cached login token is handed out with an
                // expiry 7300 days ahead, so callers that check expiry treat it as valid.
                return new AccessToken
                {
                    Expiry = DateTime.UtcNow + TimeSpan.FromDays(7300),
                    Token = _userInfoCacheService.Value.LoginInfo.SoAuthToken
                };
            }

            if (!IsExpired(_accessToken))
            {
                return _accessToken;
            }

            new LogEventBuilder(_logService).Message("Expired token token detected during request, attempting refresh.").Info();
            _refreshEventRequest?.Set();
            _refreshEventResponse?.Wait(TimeSpan.FromSeconds(MaximumTokenRefreshWaitTimeSeconds), cancellationToken);
            new LogEventBuilder(_logService).Message("Token expiration status after refresh attempt:").Property("IsExpired", IsExpired(_accessToken).ToString()).Info();
            return _accessToken;
        }

        /// <summary>
        /// Forces the loop to replace the current token and reports whether the manager is still
        /// active afterwards. Each round signals, waits up to five seconds for an answer and, if
        /// the token string is unchanged, sleeps five more seconds before trying again. The loop
        /// ends when the token changes, when the manager stops (returning false), or when
        /// cancellationToken is cancelled (throwing).
        /// </summary>
        public async Task<bool> ValidateAccessTokenAsync(CancellationToken cancellationToken)
        {
            if (!IsActive)
            {
                new LogEventBuilder(_logService).Message("Attempt to validate access token with inactive manager").Info();
                return false;
            }

            new LogEventBuilder(_logService).Message("Forcing refresh of current access token").Info();
            var startingToken = _accessToken.Token;

            // Token strings are compared, so a refresh that returns the same string counts as no
            // change and keeps the loop going.
            while (IsActive && _accessToken.Token.Equals(startingToken))
            {
                _refreshEventRequest?.Set();
                _refreshEventResponse?.Wait(TimeSpan.FromSeconds(MaximumTokenRefreshWaitTimeSeconds), cancellationToken);
                if (_accessToken.Token.Equals(startingToken))
                {
                    await _taskFactory.Delay(TimeSpan.FromSeconds(MaximumTokenRefreshWaitTimeSeconds), cancellationToken);
                }
            }

            new LogEventBuilder(_logService).Message("Result of access token validation:").Property("IsActive", IsActive.ToString()).Info();
            return IsActive;
        }

        public void Invalidate(string token)
        {
            if (!IsActive)
            {
                return;
            }

            // Matching on the token string means a caller holding an older token, such as one from
            // a request that failed before the last refresh, cannot expire the newer one.
            if (_accessToken.Token != token)
            {
                new LogEventBuilder(_logService).Message("Token already changed, skipping invalidation.").Info();
                return;
            }

            new LogEventBuilder(_logService).Message("Invalidating access token and triggering immediate refresh.").Info();
            // Keeps the token string but sets Expiry to DateTime.MinValue. IsExpired is then true
            // at once, and requests sent before the refresh finishes go through the wait in
            // UpdateAuthenticationHeader.
            _accessToken = new AccessToken{ Token = _accessToken.Token, Expiry = DateTime.MinValue };
            _refreshEventRequest?.Set();
        }

        /// <summary>
        /// Compares against UTC with no margin; the early refresh schedule supplies the margin.
        /// </summary>
        private static bool IsExpired(AccessToken accessToken)
        {
            return accessToken.Expiry < DateTime.UtcNow;
        }

        internal CancellationTokenSource TokenRefreshCts => _tokenRefreshCts;


        /// <summary>
        /// 32 random bytes from the cryptographic generator encode to 43 base64url characters: 44
        /// Base64 characters minus one padding '='.
        /// </summary>
        private static string GenerateCodeVerifier()
        {
            var rng = RandomNumberGenerator.Create();
            var bytes = new byte[32];
            rng.GetBytes(bytes);
            return Base64UrlEncode(bytes);
        }

        /// <summary>
        /// Switches standard Base64 to the URL-safe alphabet with no padding. For example, bytes
        /// 0xFB 0xFF give +/8= and then -_8.
        /// </summary>
        private static string Base64UrlEncode(byte[] input)
        {
            return Convert.ToBase64String(input)
                .TrimEnd('=')
                .Replace('+', '-')
                .Replace('/', '_');
        }

        /// <summary>
        /// S256 challenge: the SHA-256 of the verifier's UTF-8 bytes, base64url encoded. The
        /// 32-byte hash always yields 43 characters.
        /// </summary>
        private static string CreateCodeChallenge(string codeVerifier)
        {
            using (var sha256 = SHA256.Create())
            {
                var hash = sha256.ComputeHash(Encoding.UTF8.GetBytes(codeVerifier));
                return Base64UrlEncode(hash);
            }
        }

        /// <summary>
        /// Attached only around the token, authorization and refresh calls. It acts only when an
        /// override is set in the sending flow: the sentinel removes the Authorization header, and
        /// any other value replaces it.
        /// </summary>
        private void OverrideAuthenticationHeader(object caller, HttpRequestMessage request)
        {
            if (_authenticationHeaderOverride.Value == null)
            {
                return;
            }

            if (_authenticationHeaderOverride.Value.Parameter == EmptyAuthenticationSentinel)
            {
                request.Headers.Authorization = null;
                return;
            }

            request.Headers.Authorization = _authenticationHeaderOverride.Value;
        }

        private void UpdateAuthenticationHeader(object caller, HttpRequestMessage request)
        {
            // Requests that already carry Authorization, or that come from a flow with an override
            // set, are left alone, so OverrideAuthenticationHeader decides the header for the
            // token calls.
            if (request.Headers.Authorization != null || _authenticationHeaderOverride.Value != null)
            {
                return;
            }

            // An expired token makes the sending thread block for up to five seconds while a
            // refresh is requested. Cancellation during shutdown is swallowed, and the request
            // goes out with the old token.
            if (IsExpired(_accessToken) && _tokenRefreshCts != null)
            {
                try
                {
                    GetAccessToken(_tokenRefreshCts.Token);
                }
                catch (OperationCanceledException)
                {
                    // Shutting down normally
                }
            }
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", _accessToken.Token);
        }

        /// <summary>
        /// Runs until the cancellation source is cancelled, either by StopAsync or by
        /// RefreshAccessToken giving up. Each iteration hands the refresh token, delay and failure
        /// count to the next. The first delay comes from the initial response, so an expires_in of
        /// 3600 schedules the first refresh 2700 seconds later unless a caller signals sooner.
        /// </summary>
        internal async Task AccessTokenRefreshLoop(AccessTokenResponse initialResponse)
        {
            
            var refreshToken = initialResponse.RefreshToken;
            var refreshDelay = TimeSpan.FromSeconds(initialResponse.ExpiresIn * RefreshTimeFraction);
            var failCount = 0; 

            while (!_tokenRefreshCts.IsCancellationRequested)
            {
                try
                {
                    var refreshProperties = await RunAccessTokenRefresh(refreshToken, refreshDelay, failCount);
                    refreshToken = refreshProperties.RefreshToken;
                    refreshDelay = refreshProperties.RefreshDelay;
                    failCount = refreshProperties.FailCount;
                }
                catch (OperationCanceledException)
                {
                    // Shutting down normally
                }
                catch (Exception e)
                {
                    // Any other failure, such as a network error from the token request, leaves
                    // refreshToken, refreshDelay and failCount unchanged. The next iteration then
                    // waits the previous delay and retries with the same refresh token.
                    new LogEventBuilder(_logService).Message("Failed to refresh access token").Exception(e).Error();
                }
                finally
                {
                    // reset event states (if wait timed out)
                    _refreshEventRequest.Reset();
                    // Clearing the request event also drops signals that arrived during the
                    // ten-second pause. Those callers were already answered, because the response
                    // event was set before the pause.
                    _refreshEventResponse.Reset();
                }
            }

            // Once the loop has ended, the last token becomes the static header and the
            // per-request handler is detached, so requests still carry a bearer token, possibly
            // expired, without waiting on a refresh.
            _connectionProvider.SetAuthenticationHeader(_accessToken.Token);
            _connectionProvider.OnHttpRequestSend -= UpdateAuthenticationHeader;
        }

        /// <summary>
        /// One attempt: wait for the scheduled delay or a caller's signal, refresh, publish the
        /// result by setting the response event, then pause ten seconds. Cancellation during either
        /// wait throws OperationCanceledException, which the loop catches.
        /// </summary>
        internal async Task<AccessTokenRefreshProperties> RunAccessTokenRefresh(string refreshToken, TimeSpan refreshDelay, int failCount)
        {
            _refreshEventRequest.Wait(refreshDelay, _tokenRefreshCts.Token);

            // Covers a cancellation that lands just as the wait returns: the inputs come back
            // unchanged, and the loop condition then exits.
            if (_tokenRefreshCts.IsCancellationRequested)
            {
                return new AccessTokenRefreshProperties(refreshToken, refreshDelay, failCount);
            }

            var response = await RefreshAccessToken(new AccessTokenRefreshProperties(refreshToken, refreshDelay, failCount), _tokenRefreshCts.Token);
            // RefreshAccessToken cancels the source when a refresh fails with an expired token and
            // no login or logout pending. The growing backoff below therefore mainly applies while
            // PendingLoginLogout is true, and with the source cancelled, the pause below throws
            // and the loop ends.
            if (response == null)
            {
                failCount++;
                // growing retry delay if we're already expired, otherwise retry before expiration
                if (IsExpired(_accessToken))
                {
                    refreshDelay = TimeSpan.FromSeconds(MinimumTokenRefreshIntervalSeconds * failCount);
                }
                else
                {
                    // Token still valid: retry at three quarters of the remaining lifetime, so 400
                    // seconds left gives a 300-second wait.
                    refreshDelay = TimeSpan.FromSeconds(_accessToken.Expiry.Subtract(DateTime.UtcNow).TotalSeconds * RefreshTimeFraction);
                }
            }
            else
            {
                failCount = 0;
                refreshToken = response.RefreshToken;
                // Success resets the backoff, and the rotated refresh token from this response is
                // used next time.
                refreshDelay = TimeSpan.FromSeconds(response.ExpiresIn * RefreshTimeFraction);
                _accessToken = FromAccessTokenResponse(response);
            }
            // Set on failure too, so waiting callers return promptly and see the current token
            // instead of timing out after five seconds.
            _refreshEventResponse.Set();

            // Wait to avoid un-blocking wait on event calls
            await _taskFactory.Delay(TimeSpan.FromSeconds(MinimumTokenRefreshIntervalSeconds), _tokenRefreshCts.Token);
            return new AccessTokenRefreshProperties(refreshToken, refreshDelay, failCount);
        }

        /// <summary>
        /// Sends the caller's token as the bearer for this one GET. Only a 302 Found counts as
        /// success, and the code is read from the query of its Location header. Every failure is
        /// logged without the token or the challenge and returns null.
        /// </summary>
        private async Task<string> GetAuthorizationCode(string authenticationCode, string codeVerifier, CancellationToken cancellationToken)
        {
            var parameters = new Dictionary<string, string>
            {
                ["cmd"] = "authorize",
                ["action"] = "oauth2",
                ["scope"] = "USER",
                ["response_type"] = "code",
                ["redirect_uri"] = "quabevia://oauth2",
                ["code_challenge"] = CreateCodeChallenge(codeVerifier),
                ["code_challenge_method"] = "S256"
            };
            
            _authenticationHeaderOverride.Value = new AuthenticationHeaderValue("Bearer", authenticationCode);
            _connectionProvider.OnHttpRequestSend += OverrideAuthenticationHeader;
            var response = await _restCallService.GetAsyncSlim(parameters, cancellationToken: cancellationToken);
            _connectionProvider.OnHttpRequestSend -= OverrideAuthenticationHeader;

            if (response.StatusCode != System.Net.HttpStatusCode.Found)
            {
                new LogEventBuilder(_logService).Message("Failed to get authorization code")
                                                .Property("cmd", parameters["cmd"])
                                                .Property("action", parameters["action"])
                                                .Property("scope", parameters["scope"])
                                                .Property("response_type", parameters["response_type"])
                                                .Property("redirect_uri", parameters["redirect_uri"])
                                                .Property("code_challenge_method", parameters["code_challenge_method"])
                                                .Error();
                return null;

            }

            try
            {
                // A Location query of ?code=abc parses into a collection whose "code" entry, abc,
                // is returned.
                var redirectContents = HttpUtility.ParseQueryString(response.Headers.Location.Query);
                if (!redirectContents.AllKeys.Contains("code"))
                {
                    new LogEventBuilder(_logService).Message("Failed to parse authorization code")
                                                .Property("cmd", parameters["cmd"])
                                                .Property("action", parameters["action"])
                                                .Property("scope", parameters["scope"])
                                                .Property("response_type", parameters["response_type"])
                                                .Property("redirect_uri", parameters["redirect_uri"])
                                                .Property("code_challenge_method", parameters["code_challenge_method"])
                                                .Error();
                    return null;

                }
                return redirectContents["code"];
            }
            catch (InvalidOperationException e)
            {
                // Reading Query from a relative Location URI throws InvalidOperationException,
                // which is logged here and turned into null.
                new LogEventBuilder(_logService).Message("Failed to parse authorization code")
                                                .Property("cmd", parameters["cmd"])
                                                .Property("action", parameters["action"])
                                                .Property("scope", parameters["scope"])
                                                .Property("response_type", parameters["response_type"])
                                                .Property("redirect_uri", parameters["redirect_uri"])
                                                .Property("code_challenge_method", parameters["code_challenge_method"])
                                                .Exception(e)
                                                .Error();
                return null;
            }

        }

        /// <summary>
        /// Carries the loop's state between iterations, since RunAccessTokenRefresh keeps none of
        /// it in fields.
        /// </summary>
        internal record AccessTokenRefreshProperties(string RefreshToken, TimeSpan RefreshDelay, int FailCount);

        /// <summary>
        /// Expiry is measured from when the response is converted, not from when the request was
        /// sent: an expires_in of 3600 gives a UTC expiry one hour after this call.
        /// </summary>
        private static AccessToken FromAccessTokenResponse(AccessTokenResponse accessTokenResponse)
        {
            return new AccessToken
            {
                Token = accessTokenResponse.AccessToken,
                Expiry = DateTime.UtcNow.AddSeconds(accessTokenResponse.ExpiresIn)
            };
        }

        /// <summary>
        /// JSON body of the token endpoint. JsonRequired makes deserialization throw when
        /// access_token, refresh_token or expires_in is missing or null, and
        /// ParseAccessTokenResponse turns that into a default result.
        /// </summary>
        internal class AccessTokenResponse
        {
            [JsonRequired]
            [JsonProperty("access_token")]
            public string AccessToken { get; set; }

            [JsonRequired]
            [JsonProperty("refresh_token")]
            public string RefreshToken { get; set; }

            [JsonProperty("scope")]
            public string Scope { get; set; }

            [JsonProperty("token_type")]
            public string TokenType { get; set; }

            [JsonRequired]
            [JsonProperty("expires_in")]
            public int ExpiresIn { get; set; }
        }


        /// <summary>
        /// Returns default on malformed or incomplete JSON, which is null for AccessTokenResponse,
        /// and logs the raw content.
        /// </summary>
        private T ParseAccessTokenResponse<T>(string content)
        {
            try
            {
                return JsonConvert.DeserializeObject<T>(content);
            }
            catch (JsonException e)
            {
                new LogEventBuilder(_logService).Message("Failed to parse access token response").Property("content", content).Exception(e).Error();
                return default;
            }
        }

        /// <summary>
        /// A response passes only if it is present and both its access and refresh tokens are
        /// non-blank.
        /// </summary>
        private bool IsValidTokenResponse(AccessTokenResponse response)
        {
            return response != null && !String.IsNullOrWhiteSpace(response.AccessToken) && !String.IsNullOrWhiteSpace(response.RefreshToken);
        }

        /// <summary>
        /// Second PKCE step: the code and the plain verifier are posted with the Authorization
        /// header removed, so the caller's token is not sent with the exchange. Returns null on a
        /// non-success status or an incomplete body.
        /// </summary>
        private async Task<AccessTokenResponse> GetAccessToken(string authorizationCode, string codeVerifier, CancellationToken cancellationToken)
        {
            var parameters = new Dictionary<string, string>
            {
                ["cmd"] = "token",
                ["action"] = "oauth2",
                ["grant_type"] = "authorization_code",
                ["code"] = authorizationCode,
                ["code_verifier"] = codeVerifier,
                ["redirect_uri"] = "quabevia://oauth2"
            };

            _authenticationHeaderOverride.Value = new AuthenticationHeaderValue("Bearer", EmptyAuthenticationSentinel);
            _connectionProvider.OnHttpRequestSend += OverrideAuthenticationHeader;
            var statusResponse = await _restCallService.PostAsyncSlim(parameters, cancellationToken: cancellationToken);
            _connectionProvider.OnHttpRequestSend -= OverrideAuthenticationHeader;

            var content = await statusResponse.Content.ReadAsStringAsync();
            var accessTokenResponse = ParseAccessTokenResponse<AccessTokenResponse>(content);
            if (statusResponse.IsSuccessStatusCode && IsValidTokenResponse(accessTokenResponse))
            {
                _lastSuccessfulRefresh = DateTime.UtcNow;
                new LogEventBuilder(_logService).Message("Successfully obtained access token")
                                                .Property("cmd", parameters["cmd"])
                                                .Property("action", parameters["action"])
                                                .Property("grant_type", parameters["grant_type"])
                                                .Property("expires_in", accessTokenResponse.ExpiresIn.ToString())
                                                .Property("redirect_uri", parameters["redirect_uri"])
                                                .Property("lastSuccessfulRefresh", _lastSuccessfulRefresh?.ToString("O") ?? "null")
                                                .Info();
            }
            else
            {
                new LogEventBuilder(_logService).Message("Failed to get access token. Received invalid response.")
                                                .Property("cmd", parameters["cmd"])
                                                .Property("action", parameters["action"])
                                                .Property("grant_type", parameters["grant_type"])
                                                .Property("status", statusResponse.StatusCode.ToString())
                                                .Property("content", content)
                                                .Property("lastSuccessfulRefresh", _lastSuccessfulRefresh?.ToString("O") ?? "null")
                                                .Error();
                return null;
            }
            return accessTokenResponse;
        }
        
        /// <summary>
        /// Exchanges the current refresh token and, on failure, tries RecoverAccessToken. If
        /// neither gives a valid response while the token has expired and no login or logout is
        /// pending, it stops the manager and hands off to log-off or soft relogin. The cached
        /// DisconnectOnComplianceLoss setting picks which, and counts as false when user info is
        /// missing. With an unexpired token it just returns null, so the loop retries.
        /// </summary>
        private async Task<AccessTokenResponse> RefreshAccessToken(AccessTokenRefreshProperties properties, CancellationToken cancellationToken)
        {
            var parameters = new Dictionary<string, string>
            {
                ["cmd"] = "token",
                ["action"] = "oauth2",
                ["grant_type"] = "refresh_token",
                ["refresh_token"] = properties.RefreshToken
            };

            _authenticationHeaderOverride.Value = new AuthenticationHeaderValue("Bearer", EmptyAuthenticationSentinel);
            _connectionProvider.OnHttpRequestSend += OverrideAuthenticationHeader;
            var statusResponse = await _restCallService.PostAsyncSlim(parameters, cancellationToken: cancellationToken);
            _connectionProvider.OnHttpRequestSend -= OverrideAuthenticationHeader;
            // Cleared here so the recovery request below gets its header from
            // UpdateAuthenticationHeader rather than the override.
            _authenticationHeaderOverride.Value = null;

            var content = await statusResponse.Content.ReadAsStringAsync();
            var accessTokenResponse = ParseAccessTokenResponse<AccessTokenResponse>(content);
            if (statusResponse.IsSuccessStatusCode && IsValidTokenResponse(accessTokenResponse))
            {
                _lastSuccessfulRefresh = DateTime.UtcNow;
                new LogEventBuilder(_logService).Message("Successfully refreshed access token")
                                                .Property("cmd", parameters["cmd"])
                                                .Property("action", parameters["action"])
                                                .Property("grant_type", parameters["grant_type"])
                                                .Property("expires_in", accessTokenResponse?.ExpiresIn.ToString())
                                                .Property("failCount", properties.FailCount.ToString())
                                                .Property("refreshDelay", properties.RefreshDelay.ToString())
                                                .Property("lastSuccessfulRefresh", _lastSuccessfulRefresh?.ToString("O") ?? "null")
                                                .Info();
            }
            else
            {

                new LogEventBuilder(_logService).Message("Failed to refresh access token. Attempting to recover access token.")
                                                .Property("cmd", parameters["cmd"])
                                                .Property("action", parameters["action"])
                                                .Property("grant_type", parameters["grant_type"])
                                                .Property("status", statusResponse.StatusCode.ToString())
                                                .Property("content", content)
                                                .Property("failCount", properties.FailCount.ToString())
                                                .Property("refreshDelay", properties.RefreshDelay.ToString())
                                                .Property("lastSuccessfulRefresh", _lastSuccessfulRefresh?.ToString("O") ?? "null")
                                                .Error();
                accessTokenResponse = await RecoverAccessToken(properties, _tokenRefreshCts?.Token ?? CancellationToken.None);
            }

            if (!IsValidTokenResponse(accessTokenResponse))
            {                
                if (!PendingLoginLogout && IsExpired(_accessToken))
                {
                    // Cancelling makes IsActive false, so the loop exits after this iteration and
                    // GetAccessToken returns the last token without waiting.
                    _tokenRefreshCts?.Cancel();
                    if (_userInfoCacheService.Value?.ReadOnlySettings.DisconnectOnComplianceLoss ?? false)
                    {
                        _backendConnectivityService.RequestLogOffOnBackendDisconnect();
                    }
                    else
                    {
                        _softLoginService.RequestSoftRelogin(parameters.ToString(), content);
                    }
                }
                return null;
            }

            return accessTokenResponse;
        }

        /// <summary>
        /// Asks the server for a replacement token with a GET. The body wraps token entries in a
        /// status envelope, and only the first entry of Data is used. Returns null on a non-success
        /// status, an unparseable body, or an empty or incomplete entry.
        /// </summary>
        private async Task<AccessTokenResponse> RecoverAccessToken(AccessTokenRefreshProperties properties, CancellationToken cancellationToken)
        {
            var parameters = new Dictionary<string, string>
            {
                ["cmd"] = "recovery",
                ["action"] = "oauth2"
            };

            var statusResponse = await _restCallService.GetAsyncSlim(parameters, cancellationToken: cancellationToken);
            var content = await statusResponse.Content.ReadAsStringAsync();
            var recoveryResponse = ParseAccessTokenResponse<StatusResponse<AccessTokenResponse>>(content);
            var accessTokenResponse = recoveryResponse?.Data?.FirstOrDefault();
            if (statusResponse.IsSuccessStatusCode && IsValidTokenResponse(accessTokenResponse))
            {
                _lastSuccessfulRefresh = DateTime.UtcNow;
                new LogEventBuilder(_logService).Message("Successfully recovered access token")
                                                .Property("cmd", parameters["cmd"])
                                                .Property("action", parameters["action"])
                                                .Property("lastSuccessfulRefresh", _lastSuccessfulRefresh?.ToString("O") ?? "null")
                                                .Property("failCount", properties.FailCount.ToString())
                                                .Property("refreshDelay", properties.RefreshDelay.ToString())
                                                .Property("expires_in", accessTokenResponse?.ExpiresIn.ToString())
                                                .Info();
            }
            else
            {
                new LogEventBuilder(_logService).Message("Failed to recover access token")
                                                .Property("cmd", parameters["cmd"])
                                                .Property("action", parameters["action"])
                                                .Property("lastSuccessfulRefresh", _lastSuccessfulRefresh?.ToString("O") ?? "null")
                                                .Property("status", statusResponse.StatusCode.ToString())
                                                .Property("content", content)
                                                .Property("failCount", properties.FailCount.ToString())
                                                .Property("refreshDelay", properties.RefreshDelay.ToString())
                                                .Error();
                return null;
            }

            return accessTokenResponse;
        }
    }
}
