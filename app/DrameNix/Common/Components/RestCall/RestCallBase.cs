/*
 * Base for the REST services. It holds their shared dependencies, picks the server base URL and
 * builds common request parts. Derived classes call PreProcessRequest on each request just before
 * sending; it enforces the rate limit and adds the X-DORBEDEX-CMD header.
 * CreateMessageHeaderRequest always makes a POST and optionally tags the body type.
 * AppendRetryHeaders marks retried attempts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using C9Logging.Contracts;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Concurrency;
using DrameNix.Common.Models;

namespace DrameNix.Common.Components.RestCall
{
    public class RestCallBase
    {
        protected readonly ILogService _logService;
        protected readonly ITaskFactory TaskFactory;
        protected readonly IStatusResponseValidator ResponseValidator;
        protected readonly IApplicationSettingsCacheService ApplicationSettingsCacheService;
        protected readonly IRestCallErrorLogManager RestCallErrorLogManager;
        protected readonly IRateLimitService RateLimitService;
        private readonly string _restUri;
        protected readonly IUserInfoCacheService UserInfoCacheService;
        public RestCallBase(ILogService logService, IApplicationSettingsCacheService applicationSettingsCacheService, IConnectionProvider connectionProvider, ITaskFactory taskFactory, IStatusResponseValidator responseValidator, IApplicationParameters applicationParameters, IRestCallErrorLogManager restCallErrorLogManager, IRateLimitService rateLimitService, IUserInfoCacheService userInfoCacheService)
        {

            _logService = logService;
            // The configured server is read once here, but UriC9Rest checks the direct-connection
            // setting on every read.
            _restUri = applicationParameters.RestServer;
            UserInfoCacheService = userInfoCacheService;
            ApplicationSettingsCacheService = applicationSettingsCacheService;
            ConnectionProvider = connectionProvider;
            TaskFactory = taskFactory;
            ResponseValidator = responseValidator;
            RestCallErrorLogManager = restCallErrorLogManager;
            RateLimitService = rateLimitService;
        }

        public string UriC9Rest
        {
            get
            {
                // When the cached settings ask for a direct connection, this fixed address
                // replaces the configured server.
                if (ApplicationSettingsCacheService.UseDirectConnection) return "https://direct-api.example";
                return _restUri;
            }
        }

        /// <summary>
        /// A configured StreetLinxApi wins; otherwise the URL of the user's API named
        /// CommunitySearchV1.Name is used. If neither exists the base is null, and StlxMetaUrl then
        /// evaluates to just "/meta", because concatenating null with a string gives that string.
        /// </summary>
        protected string StlxUrlBase => ApplicationSettingsCacheService.ApplicationParameters.StreetLinxApi ?? UserInfoCacheService.Value.Apis.FirstOrDefault(x => x.Name == CommunitySearchV1.Name)?.Url;
        protected string StlxMetaUrl => StlxUrlBase + "/meta";
        protected string StlxMeUrl => StlxUrlBase + "/me";
        protected string StlxMeAuthUrl => StlxUrlBase + "/me:authorized";
        public IConnectionProvider ConnectionProvider { get; }

        public StatusResponse HttpResponseMessageToStatusResponse(HttpResponseMessage result)
        {
            // Only the status code and success flag are copied; the body is not read.
            return new StatusResponse { Status = (int)result.StatusCode, IsSuccessStatusCode = result.IsSuccessStatusCode };
        }

        protected HttpRequestMessage CreateMessageHeaderRequest(string query, Dictionary<string, string> parameters, MessageHeaderType messageHeaderType)
        {
            // Sends the parameters as a form-urlencoded POST body, not in the URL.
            var content = new FormUrlEncodedContent(parameters);
            var message = new HttpRequestMessage(HttpMethod.Post, new Uri(query)) { Content = content };

            // MessageHeaderType.None, or any other value, adds no header.
            if (messageHeaderType == MessageHeaderType.Syslog)
            {
                message.Headers.Add("DORBEDEX-Content-Type", "Syslog");
            }
            else if (messageHeaderType == MessageHeaderType.ActivityRecord)
            {
                message.Headers.Add("DORBEDEX-Content-Type", "ActivityRecord");
            }

            return message;
        }

        protected HttpRequestMessage CreateMessageHeaderRequest(string query, HttpContent content, MessageHeaderType messageHeaderType)
        {
            // Same as the form overload, but the content is supplied already encoded, as the
            // protobuf body in PostAsync is.
            var message = new HttpRequestMessage(HttpMethod.Post, new Uri(query)) { Content = content };

            if (messageHeaderType == MessageHeaderType.Syslog)
            {
                message.Headers.Add("DORBEDEX-Content-Type", "Syslog");
            }
            else if (messageHeaderType == MessageHeaderType.ActivityRecord)
            {
                message.Headers.Add("DORBEDEX-Content-Type", "ActivityRecord");
            }

            return message;
        }

        protected void AppendRetryHeaders(System.Net.Http.Headers.HttpRequestHeaders headers, int retryAttempt, int cumulativeRetry)
        {
            // Headers.Add appends values, so each attempt must use a fresh request or the headers
            // would repeat.
            headers.Add("X-DORBEDEX-RETRY-ATTEMPT", retryAttempt.ToString());
            headers.Add("X-DORBEDEX-RETRY-ATTEMPT-CUMULATIVE-MILLIS", cumulativeRetry.ToString());
        }

        protected void PreProcessRequest(System.Net.Http.Headers.HttpRequestHeaders headers, IDictionary<string, string> parameters)
        {
            // This comes first, so a blocked key throws before any header is added or anything is
            // sent.
            RateLimitService.ThrowIfRateLimitsReached(parameters);

            string cmdParam = null;
            if (parameters.TryGetValue("action", out string action))
            {
                cmdParam = action;
            }
            if (parameters.TryGetValue("cmd", out string cmd))
            {
                if (string.IsNullOrEmpty(cmdParam))
                {
                    cmdParam = cmd;
                }
                else
                {
                    // Example: action "b" and cmd "a" give "b/a". The rate-limit key orders them
                    // the other way, as "a|b".
                    cmdParam = $"{cmdParam}/{cmd}";
                }
            }

            // With neither action nor cmd present, no command header is sent.
            if (!string.IsNullOrEmpty(cmdParam))
            {
                headers.Add("X-DORBEDEX-CMD", cmdParam);
            }
        }
    }
}
