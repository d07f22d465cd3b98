/*
 * Sends HTTP requests to a backend script endpoint and to a separate directory service, and turns
 * the replies into StatusResponse objects, typed DTOs or raw HttpResponseMessage values. Most
 * methods send either to UriC9Rest plus a fixed script path or to a caller-supplied URL. They get
 * a client from ConnectionProvider and add headers through PreProcessRequest, and retried calls
 * also add them through AppendRetryHeaders inside a Polly policy. A reply is first wrapped with
 * its status code and raw body, shown to ConnectionProvider.HandleStatusResponse and checked by
 * ResponseValidator.Validate, and is deserialized only when validation passes. Most transport
 * failures become Status 0 results, and a 407 hint in an inner exception is reported to
 * ConnectionProvider, while a TaskCanceledException is logged and rethrown. The blocking variants
 * wait on .Result and send their failures through HandleAggregateExceptionWithTimeOut.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using C9Logging.Contracts;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Concurrency;
using DrameNix.Common.Extensions;
using DrameNix.Common.Models;
using DrameNix.Common.Models.Groups;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Polly;
using Polly.Retry;

namespace DrameNix.Common.Components.RestCall
{
  
    /// <summary>
    /// Keeps no instance fields of its own. Every constructor dependency is handed to RestCallBase.
    /// The static serializer settings and parameter tables below are shared by every instance and
    /// every call, so changing one of them at run time would affect all requests.
    /// </summary>
    public class RestCallService : RestCallBase, IRestCallService
    {
        /// <summary>
        /// Used to read a whole body back as StatusResponse&lt;T&gt; in GetAsync&lt;T&gt;,
        /// PutAsync&lt;T&gt; and GetData&lt;T&gt;, and to read backend DTOs in
        /// GetFromC9BackendWithParameters. The camel-case resolver maps a property such as
        /// StatusMsg to the JSON name statusMsg. NullValueHandling.Ignore leaves a property at its
        /// initial value when the JSON holds null for it.
        /// </summary>
        public static readonly JsonSerializerSettings DefaultResultDeserializationSettings = new JsonSerializerSettings
        {
            ContractResolver = new CamelCasePropertyNamesContractResolver(),
            NullValueHandling = NullValueHandling.Ignore
        };

        /// <summary>
        /// Used only by GetFromDirectory. It has no camel-case resolver.
        /// MissingMemberHandling.Ignore skips JSON members that have no matching property on T, so
        /// they don't fail the whole read.
        /// </summary>
        private static readonly JsonSerializerSettings DirectoryResultDeserializationSettings = new JsonSerializerSettings
        {
            MissingMemberHandling = MissingMemberHandling.Ignore
        };

        /// <summary>
        /// Used to write the contact DTOs into JSON bodies. The resolver writes property names in
        /// camel case, so DefaultOutboundExtension is sent as defaultOutboundExtension.
        /// </summary>
        private static readonly JsonSerializerSettings DefaultSerializationSettings = new JsonSerializerSettings
        {
            ContractResolver = new CamelCasePropertyNamesContractResolver()
        };

        /// <summary>
        /// Query parameters for GetUserGroups. The read-only lookups pass these tables straight to
        /// GetFromC9BackendWithParameters, which only reads them. The contact methods that need
        /// extra keys copy a table first, so the shared instances keep their two or one entries.
        /// </summary>
        private static readonly Dictionary<string, string> UserGroupsGetParameters = new Dictionary<string, string>
        {
            { "cmd", "group" },
            { "action", "user" }
        };

        /// <summary>
        /// Query parameters for GetAllVisibleUsers: a single cmd key and no action key.
        /// </summary>
        private static readonly Dictionary<string, string> VisibleUsersGetParameters = new Dictionary<string, string>
        {
            { "cmd", "getAllUsers" }
        };

        /// <summary>
        /// Base parameters for listing, creating, editing and deleting contacts. CreateContact,
        /// EditContact and DeleteContact copy this table before they add createSpeedDial or
        /// contactId.
        /// </summary>
        private static readonly Dictionary<string, string> SharedContactsParameters = new Dictionary<string, string>
        {
            { "cmd", "sharedContacts" },
            { "action", "user" }
        };

        /// <summary>
        /// Same cmd as SharedContactsParameters but with action speedDial. EditContactSpeedDial
        /// copies it before it adds contactId.
        /// </summary>
        private static readonly Dictionary<string, string> EditContactSpeedDialPutParameters = new Dictionary<string, string>
        {
            { "cmd", "sharedContacts" },
            { "action", "speedDial" }
        };

        /// <summary>
        /// Same cmd with action share. ShareContact copies it before it adds contactId.
        /// </summary>
        private static readonly Dictionary<string, string> ShareContactPutParameters = new Dictionary<string, string>
        {
            { "cmd", "sharedContacts" },
            { "action", "share" }
        };

        #region Constructor
        /// <summary>
        /// Passes the dependencies to RestCallBase in the same order they arrive and does nothing
        /// else, so all behaviour that depends on them lives in the base class.
        /// </summary>
        public RestCallService(ILogService logService,
                               IApplicationSettingsCacheService applicationSettingsCacheService,
                               IConnectionProvider connectionProvider,
                               ITaskFactory taskFactory,
                               IStatusResponseValidator responseValidator,
                               IApplicationParameters applicationParameters,
                               IRestCallErrorLogManager restCallErrorLogManager,
                               IRateLimitService rateLimitService,
                               IUserInfoCacheService userInfoCacheService) : base(logService,
                                                                                  applicationSettingsCacheService,
                                                                                  connectionProvider,
                                                                                  taskFactory,
                                                                                  responseValidator,
                                                                                  applicationParameters,
                                                                                  restCallErrorLogManager,
                                                                                    rateLimitService,
                                                                                    userInfoCacheService)
        {
        }
        #endregion Constructor

        /// <summary>
        /// Posts fileBytes as a multipart form with one file part and one text part per entry of
        /// parameters. On the normal path it returns the status and raw body without running
        /// ResponseValidator and without deserializing anything. The outer level catches only
        /// TaskCanceledException, so any other failure from getting the client or sending reaches
        /// the caller. A 60-second token bounds the send.
        /// </summary>
        public async Task<StatusResponse<T>> UploadFileAsync<T>(string url, Dictionary<string, string> parameters, string fileName, byte[] fileBytes, string errorMsgWhenFailDeserialize)
        {
            // Only the URL goes into the log text; unlike the form posts, the parameters are not
            // written to the timeout log for uploads.
            string queryLog = "[" + url + "]";

            try
            {
                // MemoryStream wraps the given array without copying it. A null fileBytes makes
                // this constructor throw before any request is built, and that exception is not
                // caught here.
                using (var memoryStream = new System.IO.MemoryStream(fileBytes))
                using (var fileContent = new StreamContent(memoryStream))
                {
                    // The field name and file name are wrapped in literal double quotes. For
                    // fileName report.pdf the header carries name="file" and
                    // filename="report.pdf".
                    fileContent.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data")
                    {
                        Name = "\"file\"",
                        FileName = "\"" + fileName + "\"",
                    };
                    // Marks the file part as generic binary data, whatever the file's real type.
                    fileContent.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");

                    // The file part is added before the loop below, so it comes ahead of the text
                    // fields in the body.
                    var requestContent = new MultipartFormDataContent();
                    requestContent.Add(fileContent);

                    // Disposing the multipart content when this block ends also disposes every
                    // part added to it, the file part included.
                    using (requestContent)
                    {
                        // Each entry becomes a separate form field named by its key. An empty
                        // dictionary sends only the file, and a null dictionary throws at this
                        // loop.
                        foreach (var kvp in parameters)
                        {
                            requestContent.Add(new StringContent(kvp.Value), kvp.Key);
                        }

                        var httpClient = ConnectionProvider.GetHttpClient(url);

                        // The post is cancelled if it hasn't completed within 60 seconds. The
                        // client's own timeout still applies as well.
                        var cancellationToken = new CancellationTokenSource(System.TimeSpan.FromSeconds(60)).Token;
                        var result = await httpClient.PostAsync(url, requestContent, cancellationToken);

                        // The body is read as text for every status, error statuses included,
                        // because it becomes StatusMsg.
                        var responseContent = await result.Content.ReadAsStringAsync();

                        try
                        {
                            // A blank body turns the status into 0 and substitutes a fixed
                            // message, while IsSuccessStatusCode still reflects the HTTP status.
                            // For example, a 200 with an empty body gives Status 0 and
                            // IsSuccessStatusCode true, and a 500 with body oops gives Status 500,
                            // StatusMsg oops and IsSuccessStatusCode false.
                            var statusResponse = new StatusResponse<T>
                            {
                                Status = (int)(string.IsNullOrWhiteSpace(responseContent) ? 0 : result.StatusCode),
                                StatusMsg = string.IsNullOrWhiteSpace(responseContent) ? "Server send blank response" : responseContent,
                                IsSuccessStatusCode = result.IsSuccessStatusCode
                            };

                            // ConnectionProvider sees the upload result before it is returned to
                            // the caller.
                            ConnectionProvider.HandleStatusResponse(statusResponse);

                            return statusResponse;
                        }
                        catch (HttpRequestException hreq)
                        {
                            // Reached when building or handling the result throws an
                            // HttpRequestException. If the inner exception's message contains 407,
                            // a Status 407 response is passed to ConnectionProvider first.
                            var ex = hreq.InnerException;
                            if (ex != null && ex.Message.Contains("407"))
                            {
                                ConnectionProvider.HandleStatusResponse(new StatusResponse
                                {
                                    Status = 407
                                });
                            }

                            // Falls back to SafeDeserializeAsync on the response that was already
                            // received, then forces IsSuccessStatusCode to false so the caller
                            // treats the upload as failed.
                            var response = await result.SafeDeserializeAsync<T>(errorMsgWhenFailDeserialize, RestCallErrorLogManager, parameters);
                            response.IsSuccessStatusCode = false;
                            return response;
                        }
                        catch
                        {
                            // Any other exception in this block takes the same fallback as the
                            // HttpRequestException case, without the 407 check.
                            var response = await result.SafeDeserializeAsync<T>(errorMsgWhenFailDeserialize, RestCallErrorLogManager, parameters);
                            response.IsSuccessStatusCode = false;
                            return response;
                        }
                    }
                }
            }


            catch (TaskCanceledException taskcancelled)
            {
                // Logs only when the exception's token reports cancellation. The logged seconds
                // come from ConnectionProvider.HttpClientTimeOutSeconds, not from the 60-second
                // source above. The exception is rethrown in every case.
                if (taskcancelled.CancellationToken.IsCancellationRequested)
                {
                    _logService.Error(taskcancelled, $"query=\"{queryLog}\" timed out seconds={ConnectionProvider.HttpClientTimeOutSeconds}");
                }
                throw;
            }
        }

        /// <summary>
        /// Main form-post path. It builds the request through CreateMessageHeaderRequest,
        /// optionally runs it inside a Polly retry policy, then validates and deserializes. A
        /// failed validation returns the raw status and body wrapper, a passed one returns the
        /// deserialized StatusResponse&lt;T&gt;, and a null reply or most exceptions return Status
        /// 0. A TaskCanceledException is rethrown, so callers must handle timeouts themselves.
        /// </summary>
        public async Task<StatusResponse<T>> PostAsync<T>(Dictionary<string, string> parameters, string errorMsgWhenFailDeserialize, bool validate = true, string customUrl = null, bool retry = false, bool retryNonSuccessReturn = false, int? retries = null, Func<TimeSpan, int, HttpResponseMessage, TimeSpan> waitFunc = null, CancellationTokenSource cancellationTokenSource = null, MessageHeaderType messageHeaderType = MessageHeaderType.None, Dictionary<string, object> pollyData = null)
        {
            // An empty customUrl counts as absent, so both null and "" fall back to UriC9Rest plus
            // the script path.
            string query = string.IsNullOrEmpty(customUrl) ? UriC9Rest + "/cloud9Scripts/wsCS.php?v2=true" : customUrl;
            // Built with ToQueryString(true) and used only for the timeout log and as the first
            // argument of Validate; the request itself never uses it.
            string queryLog = "[" + query + "], with params=[" + parameters.ToQueryString(true) + "]";

            try
            {
                HttpResponseMessage result;
                // With retry set, the send runs inside the policy from PollyRetry.RetryPolicy. The
                // policy receives the rate limiter, the parameters, the URL,
                // retryNonSuccessReturn, retries and waitFunc exactly as the caller passed them.
                if (retry)
                {
                    // A pollyData supplied by the caller replaces the default context entirely, so
                    // it must hold an int under retryAttempts. The default context starts that
                    // count at 0 and stamps originalAttemptTime with the local time.
                    var retryPolicy = PollyRetry.RetryPolicy(RateLimitService, parameters, query, retryNonSuccessReturn, retries, waitFunc);

                    // The delegate builds a new request on every attempt because HttpClient will
                    // not send the same HttpRequestMessage twice; reusing one would make the
                    // second attempt throw.
                    result = await retryPolicy.ExecuteAsync(async (context) =>
                    {
                        var httpclient = ConnectionProvider.GetHttpClient(query);

                        var requestMessageHeader = CreateMessageHeaderRequest(query, parameters, messageHeaderType);
                        // Reads the attempt count from the Polly context and casts it to int. A
                        // context without that key, or with a non-int value, throws inside the
                        // policy.
                        AppendRetryHeaders(requestMessageHeader.Headers, (int)context["retryAttempts"], PollyRetry.GetRetryTime(context));
                        // Runs after the retry headers have been added, on the same header
                        // collection.
                        PreProcessRequest(requestMessageHeader.Headers, parameters);

                        // A caller's source replaces the default 60-second timer. A source without
                        // its own timeout therefore gets no per-call limit from this method.
                        if (cancellationTokenSource == null)
                        {
                            return await httpclient.SendAsync(requestMessageHeader, new CancellationTokenSource(System.TimeSpan.FromSeconds(60)).Token);
                        }
                        return await httpclient.SendAsync(requestMessageHeader, cancellationTokenSource.Token);
                    }, pollyData ?? new Dictionary<string, object>()
                    {
                        {"retryAttempts", 0},
                        {"originalAttemptTime", DateTime.Now }
                    });
                }
                else
                {
                    // Without retry the same steps run once, with no AppendRetryHeaders call.
                    var httpclient = ConnectionProvider.GetHttpClient(query);

                    var requestMessageHeader = CreateMessageHeaderRequest(query, parameters, messageHeaderType);
                    PreProcessRequest(requestMessageHeader.Headers, parameters);

                    if (cancellationTokenSource == null)
                    {
                        // This source is disposed when the send completes; its timer only matters
                        // while the send is still pending.
                        using (var cts = new CancellationTokenSource(System.TimeSpan.FromSeconds(60)))
                            result = await httpclient.SendAsync(requestMessageHeader, cts.Token);
                    }
                    else
                        result = await httpclient.SendAsync(requestMessageHeader, cancellationTokenSource.Token);
                }

                // Handles a null reply by returning Status 0, with errorMsgWhenFailDeserialize as
                // the message or Null Response when that argument is null.
                if (result == null)
                {
                    return new StatusResponse<T>()
                    {
                        Status = 0,
                        StatusMsg = errorMsgWhenFailDeserialize ?? "Null Response",
                        IsSuccessStatusCode = false
                    };
                }

                // The body is read once here to fill StatusMsg of the raw wrapper.
                var responesContent = await result.Content.ReadAsStringAsync();
                // Same rule as the upload: a blank body gives Status 0 and a fixed message
                // whatever the HTTP code, and any other body keeps the HTTP code.
                var uiResponse = new StatusResponse<T>
                {
                    Status = (int)(string.IsNullOrWhiteSpace(responesContent) ? 0 : result.StatusCode),
                    StatusMsg = string.IsNullOrWhiteSpace(responesContent) ? "Server sent blank response" : responesContent,
                    IsSuccessStatusCode = result.IsSuccessStatusCode
                };

                // ConnectionProvider is told of every response before validation, including the
                // ones the validator then returns early.
                ConnectionProvider.HandleStatusResponse(uiResponse);

                // When Validate returns false, the raw wrapper is returned and nothing is
                // deserialized. The caller's validate flag is passed on to Validate unchanged.
                if (!ResponseValidator.Validate<T>(queryLog, parameters, uiResponse, result, validate))
                {
                    return uiResponse;
                }

                // Only responses that pass validation reach SafeDeserializeAsync, which receives
                // the error message, the error log manager and the parameters.
                return await result.SafeDeserializeAsync<T>(errorMsgWhenFailDeserialize, this.RestCallErrorLogManager, parameters);
            }
            catch (TaskCanceledException taskcancelled)
            {
                // A timeout is logged only when the token reports cancellation and
                // RestCallErrorLogManager says this parameter set needs Http logging. The
                // exception is then rethrown.
                if (taskcancelled.CancellationToken.IsCancellationRequested && RestCallErrorLogManager.IsLogRequired(parameters, RestErrorType.Http))
                {
                    _logService.Error(taskcancelled, $"query=\"{queryLog}\" timed out seconds={ConnectionProvider.HttpClientTimeOutSeconds}");
                }
                throw;
            }
            catch (HttpRequestException hreq)
            {
                // A proxy-authentication failure shows up as an inner exception whose message
                // contains 407. Only that case is reported to ConnectionProvider and returned with
                // Status 407; every other request error becomes Status 0 with the outer message.
                var ex = hreq.InnerException;
                if (ex != null && ex.Message.Contains("407"))//407 in message could appear in a message body, we need to do this check only then
                {
                    var response = new StatusResponse<T>
                    {
                        Status = 407,
                        StatusMsg = ex.Message,
                        IsSuccessStatusCode = false
                    };
                    ConnectionProvider.HandleStatusResponse(response);
                    return response;
                }

                return new StatusResponse<T>
                {
                    Status = 0,
                    StatusMsg = hreq.Message,
                    IsSuccessStatusCode = false
                };
            }
            catch (Exception ex)
            {
                // Any other exception, including one thrown by validation or deserialization, is
                // returned as Status 0 with its message and does not propagate.
                return new StatusResponse<T>
                {
                    Status = 0,
                    StatusMsg = ex.Message,
                    IsSuccessStatusCode = false
                };
            }
        }

        /// <summary>
        /// Sends one request to an explicit url, with no retry, and returns the raw status and body
        /// wrapper. Validate is still called, always with true, but its result doesn't change what
        /// is returned, so nothing is deserialized into T here.
        /// </summary>
        public async Task<StatusResponse<T>> PostAsyncCustom<T>(Dictionary<string, string> parameters, string errorMsgWhenFailDeserialize, string url, CancellationTokenSource cancellationTokenSource = null, MessageHeaderType messageHeaderType = MessageHeaderType.None)
        {
            // url is required: unlike PostAsync<T>, this method has no default endpoint to fall
            // back to.
            string queryLog = "[" + url + "], with params=[" + parameters.ToQueryString(true) + "]";

            try
            {
                var httpClient = ConnectionProvider.GetHttpClient(url);
                var requestMessageHeader = CreateMessageHeaderRequest(url, parameters, messageHeaderType);
                PreProcessRequest(requestMessageHeader.Headers, parameters);

                HttpResponseMessage result;
                if (cancellationTokenSource == null)
                {
                    // A 60-second timer applies when the caller gives no source.
                    result = await httpClient.SendAsync(requestMessageHeader, new CancellationTokenSource(System.TimeSpan.FromSeconds(60)).Token);
                }
                else
                {
                    result = await httpClient.SendAsync(requestMessageHeader, cancellationTokenSource.Token);
                }

                if (result == null)
                {
                    return new StatusResponse<T>()
                    {
                        Status = 0,
                        StatusMsg = errorMsgWhenFailDeserialize ?? "Null Response",
                        IsSuccessStatusCode = false
                    };
                }

                var responesContent = await result.Content.ReadAsStringAsync();
                var uiResponse = new StatusResponse<T>
                {
                    Status = (int)(string.IsNullOrWhiteSpace(responesContent) ? 0 : result.StatusCode),
                    StatusMsg = string.IsNullOrWhiteSpace(responesContent) ? "Server sent blank response" : responesContent,
                    IsSuccessStatusCode = result.IsSuccessStatusCode
                };

                ConnectionProvider.HandleStatusResponse(uiResponse);

                ResponseValidator.Validate<T>(queryLog, parameters, uiResponse, result, true);

                return uiResponse;
            }
            catch (TaskCanceledException taskcancelled)
            {
                if (taskcancelled.CancellationToken.IsCancellationRequested && RestCallErrorLogManager.IsLogRequired(parameters, RestErrorType.Http))
                {
                    _logService.Error(taskcancelled, $"query=\"{queryLog}\" timed out seconds={ConnectionProvider.HttpClientTimeOutSeconds}");
                }
                throw;
            }
            catch (HttpRequestException hreq)
            {
                var ex = hreq.InnerException;
                if (ex != null && ex.Message.Contains("407"))//407 in message could appear in a message body, we need to do this check only then
                {
                    var response = new StatusResponse<T>
                    {
                        Status = 407,
                        StatusMsg = ex.Message,
                        IsSuccessStatusCode = false
                    };
                    ConnectionProvider.HandleStatusResponse(response);
                    return response;
                }

                return new StatusResponse<T>
                {
                    Status = 0,
                    StatusMsg = hreq.Message,
                    IsSuccessStatusCode = false
                };
            }
            catch (Exception ex)
            {
                return new StatusResponse<T>
                {
                    Status = 0,
                    StatusMsg = ex.Message,
                    IsSuccessStatusCode = false
                };
            }
        }

        /// <summary>
        /// Non-generic form post that sends parameters as a url-encoded body. With retry it always
        /// uses retryNonSuccessReturn true and the policy's own count and wait. Neither path passes
        /// a cancellation token to SendAsync, so only the client's timeout limits the call.
        /// </summary>
        public async Task<StatusResponse> PostAsync(Dictionary<string, string> parameters, string errorMsgWhenFailDeserialize, bool validate = true, string customUrl = null, bool retry = false)
        {
            string query = string.IsNullOrEmpty(customUrl) ? UriC9Rest + "/cloud9Scripts/wsCS.php?v2=true" : customUrl;
            string queryLog = "[" + query + "], with params=[" + parameters.ToQueryString(true) + "]";
            try
            {
                HttpResponseMessage result;
                if (retry)
                {
                    // The arguments are fixed: true for retryNonSuccessReturn and null for retries
                    // and waitFunc, whatever the caller needs.
                    var retryPolicy = PollyRetry.RetryPolicy(RateLimitService, parameters, query, true, null, null);

                    result = await retryPolicy.ExecuteAsync(async (context) =>
                    {
                        var httpclient = ConnectionProvider.GetHttpClient(query);
                        // The body and the request are rebuilt on every attempt, as in
                        // PostAsync<T>.
                        var content = new FormUrlEncodedContent(parameters);

                        var requestMessage = new HttpRequestMessage(HttpMethod.Post, query) { Content = content };
                        AppendRetryHeaders(requestMessage.Headers, (int)context["retryAttempts"], PollyRetry.GetRetryTime(context));
                        PreProcessRequest(requestMessage.Headers, parameters);
                        return await httpclient.SendAsync(requestMessage);
                    }, new Dictionary<string, object>()
                    {
                        {"retryAttempts", 0},
                        {"originalAttemptTime", DateTime.Now }
                    });
                }
                else
                {
                    var httpclient = ConnectionProvider.GetHttpClient(query);
                    var content = new FormUrlEncodedContent(parameters);

                    var requestMessage = new HttpRequestMessage(HttpMethod.Post, query) { Content = content };
                    PreProcessRequest(requestMessage.Headers, parameters);
                    result = await httpclient.SendAsync(requestMessage);
                }

                // Only a non-null reply is wrapped, reported to ConnectionProvider and validated.
                if (result != null)
                {
                    var responesContent = await result.Content.ReadAsStringAsync();

                    var statusResponse = new StatusResponse
                    {
                        Status = (int)(string.IsNullOrWhiteSpace(responesContent) ? 0 : result.StatusCode),
                        IsSuccessStatusCode = result.IsSuccessStatusCode,
                        StatusMsg = string.IsNullOrWhiteSpace(responesContent) ? "Server sent blank response" : responesContent

                    };

                    ConnectionProvider.HandleStatusResponse(statusResponse);

                    // Returns the raw wrapper when validation fails; otherwise the method goes on
                    // to SafeDeserializeAsync.
                    if (!ResponseValidator.Validate(queryLog, parameters, statusResponse, result, validate))
                    {
                        return statusResponse;
                    }
                }

                return await result.SafeDeserializeAsync(errorMsgWhenFailDeserialize, this.RestCallErrorLogManager, parameters);
            }
            catch (TaskCanceledException taskcancelled)
            {
                if (taskcancelled.CancellationToken.IsCancellationRequested && RestCallErrorLogManager.IsLogRequired(parameters, RestErrorType.Http))
                {
                    _logService.Error(taskcancelled, $"query=\"{queryLog}\" timed out seconds={ConnectionProvider.HttpClientTimeOutSeconds}");
                }
                throw;
            }
            catch (HttpRequestException hreq)
            {
                var ex = hreq.InnerException;
                // ConnectionProvider is told Status 407, but unlike PostAsync<T> the caller
                // receives Status 0 with the inner message.
                if (ex != null && ex.Message.Contains("407"))//407 in message could appear in a message body, we need to do this check only then
                {
                    var response = new StatusResponse
                    {
                        Status = 407,
                        StatusMsg = ex.Message
                    };
                    ConnectionProvider.HandleStatusResponse(response);
                    return new StatusResponse
                    {
                        Status = 0,
                        StatusMsg = ex.Message,
                        IsSuccessStatusCode = false
                    };
                }
                else
                {
                    return new StatusResponse
                    {
                        Status = 0,
                        StatusMsg = hreq.Message,
                        IsSuccessStatusCode = false
                    };
                }
            }
            catch (Exception ex)
            {
                return new StatusResponse
                {
                    Status = 0,
                    StatusMsg = ex.Message,
                    IsSuccessStatusCode = false
                };
            }
        }        

        /// <summary>
        /// Posts a JSON string, with the parameters placed in the URL rather than the body, and
        /// returns only the status and body wrapper, never a deserialized object. It calls neither
        /// PreProcessRequest nor ResponseValidator and passes no cancellation token. It returns
        /// null when SendAsync yields null, and CreateContact replaces that null with a failed
        /// response.
        /// </summary>
        public async Task<StatusResponse> PostAsyncJson(Dictionary<string, string> parameters, string jstr, string errorMsgWhenFailDeserialize, bool handle401 = true, string customUrl = null)
        {
            // Without customUrl, each parameter is appended as key=value with only the value
            // escaped. For example, cmd sharedContacts, action user and createSpeedDial True give
            // ?v2=true&cmd=sharedContacts&action=user&createSpeedDial=True, and an empty
            // dictionary leaves a trailing &. A customUrl ignores the parameters. This line runs
            // before the try, so a null value makes Uri.EscapeDataString throw straight to the
            // caller.
            var query = string.IsNullOrEmpty(customUrl) ? UriC9Rest + "/cloud9Scripts/wsCS.php?v2=true&" + string.Join("&", parameters.Select(p => p.Key + "=" + Uri.EscapeDataString(p.Value))) : customUrl;

            try
            {
                var httpClient = ConnectionProvider.GetHttpClient(query);
                // The request is disposed when this block ends, after the body has been read.
                using (var request = new HttpRequestMessage(HttpMethod.Post, query))
                {
                    // The content type is application/json with UTF-8. jstr is sent exactly as
                    // given.
                    request.Content = new StringContent(jstr, Encoding.UTF8, "application/json");
                    var result = await httpClient.SendAsync(request);
                    if (result != null)
                    {
                        var responesContent = await result.Content.ReadAsStringAsync();

                        var uiResponse = new StatusResponse
                        {
                            Status = (int)(string.IsNullOrWhiteSpace(responesContent) ? 0 : result.StatusCode),
                            IsSuccessStatusCode = result.IsSuccessStatusCode,
                            StatusMsg = string.IsNullOrWhiteSpace(responesContent) ? "Server sent blank response" : responesContent,
                        };

                        ConnectionProvider.HandleStatusResponse(uiResponse);

                        return uiResponse;
                    }
                    return null;
                }
            }
            catch (TaskCanceledException taskcancelled)
            {
                // Logs when the token has not reported cancellation, then rethrows in every case.
                if (!taskcancelled.CancellationToken.IsCancellationRequested)
                {
                    _logService.Error(taskcancelled, $"Timed out seconds={ConnectionProvider.HttpClientTimeOutSeconds}");
                }
                throw;
            }
            catch (HttpRequestException hreq)
            {
                var ex = hreq.InnerException;
                // The 407 case reports Status 407 to ConnectionProvider, and the caller gets
                // Status 0 with the inner message.
                if (ex != null && ex.Message.Contains("407"))//407 in message could appear in a message body, we need to do this check only then
                {
                    var response = new StatusResponse
                    {
                        Status = 407,
                        StatusMsg = ex.Message
                    };
                    ConnectionProvider.HandleStatusResponse(response);

                    return new StatusResponse
                    {
                        Status = 0,
                        StatusMsg = ex.Message,
                        IsSuccessStatusCode = false
                    };
                }
                else
                {
                    return new StatusResponse
                    {
                        Status = 0,
                        StatusMsg = hreq.Message,
                        IsSuccessStatusCode = false
                    };
                }
            }
            catch (Exception ex)
            {
                return new StatusResponse
                {
                    Status = 0,
                    StatusMsg = ex.Message,
                    IsSuccessStatusCode = false
                };
            }
        }

        /// <summary>
        /// Same as PostAsyncJson except that it sends PUT. EditContact, EditContactSpeedDial and
        /// ShareContact all go through it.
        /// </summary>
        public async Task<StatusResponse> PutAsyncJson(Dictionary<string, string> parameters, string jstr, string errorMsgWhenFailDeserialize, bool handle401 = true, string customUrl = null)
        {
            // Same URL rule as PostAsyncJson. For EditContact with Id 42 the URL ends in
            // ?v2=true&cmd=sharedContacts&action=user&contactId=42.
            var query = string.IsNullOrEmpty(customUrl) ? UriC9Rest + "/cloud9Scripts/wsCS.php?v2=true&" + string.Join("&", parameters.Select(p => p.Key + "=" + Uri.EscapeDataString(p.Value))) : customUrl;

            try
            {
                var httpClient = ConnectionProvider.GetHttpClient(query);
                using (var request = new HttpRequestMessage(HttpMethod.Put, query))
                {
                    request.Content = new StringContent(jstr, Encoding.UTF8, "application/json");
                    var result = await httpClient.SendAsync(request);
                    if (result != null)
                    {
                        var responesContent = await result.Content.ReadAsStringAsync();

                        var uiResponse = new StatusResponse
                        {
                            Status = (int)(string.IsNullOrWhiteSpace(responesContent) ? 0 : result.StatusCode),
                            IsSuccessStatusCode = result.IsSuccessStatusCode,
                            StatusMsg = string.IsNullOrWhiteSpace(responesContent) ? "Server sent blank response" : responesContent,
                        };

                        ConnectionProvider.HandleStatusResponse(uiResponse);

                        return uiResponse;
                    }
                    return null;
                }
            }
            catch (TaskCanceledException taskcancelled)
            {
                // Logs when the token has not reported cancellation, then rethrows.
                if (!taskcancelled.CancellationToken.IsCancellationRequested)
                {
                    _logService.Error(taskcancelled, $"Timed out seconds={ConnectionProvider.HttpClientTimeOutSeconds}");
                }
                throw;
            }
            catch (HttpRequestException hreq)
            {
                var ex = hreq.InnerException;
                if (ex != null && ex.Message.Contains("407"))//407 in message could appear in a message body, we need to do this check only then
                {
                    var response = new StatusResponse
                    {
                        Status = 407,
                        StatusMsg = ex.Message
                    };
                    ConnectionProvider.HandleStatusResponse(response);

                    return new StatusResponse
                    {
                        Status = 0,
                        StatusMsg = ex.Message,
                        IsSuccessStatusCode = false
                    };
                }
                else
                {
                    return new StatusResponse
                    {
                        Status = 0,
                        StatusMsg = hreq.Message,
                        IsSuccessStatusCode = false
                    };
                }
            }
            catch (Exception ex)
            {
                return new StatusResponse
                {
                    Status = 0,
                    StatusMsg = ex.Message,
                    IsSuccessStatusCode = false
                };
            }
        }

        /// <summary>
        /// Posts a free-form string body and sends the parameters in the query string, then
        /// validates and deserializes as PostAsync&lt;T&gt; does. StringContent built from a string
        /// uses its default text/plain media type. No cancellation token is passed.
        /// </summary>
        public async Task<StatusResponse<T>> PostAsync<T>(Dictionary<string, string> parameters, string errorMsgWhenFailDeserialize, string content, bool handle401 = true)
        {
            // The request URL uses ToQueryString(false) and the log URL uses ToQueryString(true).
            // Both are appended directly after ?v2=true.
            var query = UriC9Rest + "/cloud9Scripts/wsCS.php?v2=true" + parameters.ToQueryString(false);
            var queryLog = UriC9Rest + "/cloud9Scripts/wsCS.php?v2=true" + parameters.ToQueryString(true);
            try
            {
                var httpClient = ConnectionProvider.GetHttpClient(query);
                var requestMessage = new HttpRequestMessage(HttpMethod.Post, query) { Content = new StringContent(content) };
                PreProcessRequest(requestMessage.Headers, parameters);
                var result = await httpClient.SendAsync(requestMessage);

                if (result != null)
                {
                    var responesContent = await result.Content.ReadAsStringAsync();

                    var uiresponse = new StatusResponse<T>
                    {
                        Status = (int)(string.IsNullOrWhiteSpace(responesContent) ? 0 : result.StatusCode),
                        IsSuccessStatusCode = result.IsSuccessStatusCode,
                        StatusMsg = string.IsNullOrWhiteSpace(responesContent) ? "Server sent blank response" : responesContent,
                    };

                    ConnectionProvider.HandleStatusResponse(uiresponse);

                    if (!ResponseValidator.Validate<T>(queryLog, parameters, uiresponse, result, true))
                    {
                        return uiresponse;
                    }
                }

                return await result.SafeDeserializeAsync<T>(errorMsgWhenFailDeserialize, this.RestCallErrorLogManager, parameters);
            }
            catch (TaskCanceledException taskcancelled)
            {
                if (taskcancelled.CancellationToken.IsCancellationRequested && RestCallErrorLogManager.IsLogRequired(parameters, RestErrorType.Http))
                {
                    _logService.Error(taskcancelled, $"query=\"{queryLog}\" timed out seconds={ConnectionProvider.HttpClientTimeOutSeconds}");
                }
                throw;
            }
            catch (HttpRequestException hreq)
            {
                var ex = hreq.InnerException;
                if (ex != null && ex.Message.Contains("407"))//407 in message could appear in a message body, we need to do this check only then
                {
                    // The 407 notification uses a non-generic StatusResponse, and the caller
                    // receives Status 0 as a StatusResponse<T>.
                    var response = new StatusResponse
                    {
                        Status = 407,
                        StatusMsg = ex.Message
                    };
                    ConnectionProvider.HandleStatusResponse(response);

                    return new StatusResponse<T>
                    {
                        Status = 0,
                        StatusMsg = ex.Message,
                        IsSuccessStatusCode = false
                    };
                }
                else
                {
                    return new StatusResponse<T>
                    {
                        Status = 0,
                        StatusMsg = hreq.Message,
                        IsSuccessStatusCode = false
                    };
                }
            }
            catch (Exception ex)
            {
                return new StatusResponse<T>
                {
                    Status = 0,
                    StatusMsg = ex.Message,
                    IsSuccessStatusCode = false
                };
            }
        }

        /// <summary>
        /// Turns a request failure into a made-up response so the Slim methods return a response
        /// object instead of throwing. The status is 0, which IsSuccessStatusCode treats as
        /// failure, and the body is the full exception text. new Uri needs an absolute URI, so a
        /// relative one throws here.
        /// </summary>
        private static HttpResponseMessage HttpResponseFromException(HttpRequestException ex, HttpMethod method, string uri)
        {
            return new HttpResponseMessage
            {
                RequestMessage = new HttpRequestMessage { Method = method, RequestUri = new Uri(uri) },
                StatusCode = 0,
                Content = new StringContent(ex.ToString())
            };
        }

        /// <summary>
        /// Posts parameters as a url-encoded form and returns the raw HttpResponseMessage, which
        /// the caller then owns and must dispose. Nothing is validated or deserialized; only 407
        /// cases are reported to ConnectionProvider. An HttpRequestException becomes a Status 0
        /// response, while a timeout or any other exception propagates.
        /// </summary>
        public async Task<HttpResponseMessage> PostAsyncSlim(Dictionary<string, string> parameters, string customUrl = null, CancellationToken? cancellationToken = null)
        {
            var query = string.IsNullOrEmpty(customUrl) ? UriC9Rest + "/cloud9Scripts/wsCS.php?v2=true" : customUrl;

            try
            {
                HttpResponseMessage result;
                // A null token selects the 60-second default. A supplied token is used as given,
                // so passing CancellationToken.None gives no per-call limit.
                if (cancellationToken == null)
                {
                    using (var cts = new CancellationTokenSource(System.TimeSpan.FromSeconds(60)))
                        result = await ConnectionProvider.GetHttpClient(query).PostAsync(query, new FormUrlEncodedContent(parameters), cts.Token);
                }
                else
                    result = await ConnectionProvider.GetHttpClient(query).PostAsync(query, new FormUrlEncodedContent(parameters), cancellationToken.Value);

                
                // A real 407 status code is reported here, separately from the inner-exception
                // case handled in the catch.
                if (result.StatusCode == System.Net.HttpStatusCode.ProxyAuthenticationRequired)
                {
                    ConnectionProvider.HandleStatusResponse(new StatusResponse { Status = 407 });
                }
                return result;
            }
            catch (HttpRequestException hreq)
            {
                var ex = hreq.InnerException;
                if (ex != null && ex.Message.Contains("407"))//407 in message could appear in a message body, we need to do this check only then
                {
                    ConnectionProvider.HandleStatusResponse(new StatusResponse { Status = 407 });
                }
                return HttpResponseFromException(hreq, HttpMethod.Post, query);
            }
        }

        /// <summary>
        /// GET counterpart of PostAsync&lt;T&gt;. The parameters go into the query string unless
        /// fullCustomUrlIncludingParams is given, in which case that URL is used as is. Even then,
        /// parameters still go to PreProcessRequest, the retry policy, Validate and the log check.
        /// A blank body returns Status 0; otherwise, after validation, the whole body is
        /// deserialized as StatusResponse&lt;T&gt;.
        /// </summary>
        public async Task<StatusResponse<T>> GetAsync<T>(Dictionary<string, string> parameters, string errorMsgWhenFailDeserialize, string fullCustomUrlIncludingParams = null, bool retry = false, bool retryNonSuccessReturn = false, int? retries = null, Func<TimeSpan, int, HttpResponseMessage, TimeSpan> waitFunc = null, CancellationTokenSource cancellationTokenSource = null)
        {
            string finalQuery = string.IsNullOrEmpty(fullCustomUrlIncludingParams) ? UriC9Rest + "/cloud9Scripts/wsCS.php?v2=true" + parameters.ToQueryString(false) : fullCustomUrlIncludingParams;
           
            try
            {
                HttpResponseMessage response;

                if (retry)
                {
                    var retryPolicy = PollyRetry.RetryPolicy(RateLimitService, parameters, finalQuery, retryNonSuccessReturn, retries, waitFunc);

                    response = await retryPolicy.ExecuteAsync(async (context) =>
                    {
                        var httpClient = ConnectionProvider.GetHttpClient(finalQuery);

                        var requestMessage = new HttpRequestMessage(HttpMethod.Get, finalQuery);
                        AppendRetryHeaders(requestMessage.Headers, (int)context["retryAttempts"], PollyRetry.GetRetryTime(context));
                        PreProcessRequest(requestMessage.Headers, parameters);

                        if (cancellationTokenSource != null)
                            return await httpClient.SendAsync(requestMessage, cancellationTokenSource.Token);

                        // Used only when the caller gave no source. It is disposed once this
                        // attempt's send completes, so each retry gets a fresh 60-second window.
                        using (var cts = new CancellationTokenSource(System.TimeSpan.FromSeconds(60)))
                            return await httpClient.SendAsync(requestMessage, cts.Token);
                    }, new Dictionary<string, object>()
                    {
                        {"retryAttempts", 0},
                        {"originalAttemptTime", DateTime.Now }
                    });
                }
                else
                {
                    var httpClient = ConnectionProvider.GetHttpClient(finalQuery);

                    var requestMessage = new HttpRequestMessage(HttpMethod.Get, finalQuery);
                    PreProcessRequest(requestMessage.Headers, parameters);

                    if (cancellationTokenSource == null)
                    {
                        using (var cts = new CancellationTokenSource(System.TimeSpan.FromSeconds(60)))
                            response = await httpClient.SendAsync(requestMessage, cts.Token);
                    }
                    else
                        response = await httpClient.SendAsync(requestMessage, cancellationTokenSource.Token);
                }

                // msg stays null for a null reply, so a null reply and an empty body take the same
                // branch below.
                string msg = null;
                if (response != null)
                    msg = await response.Content.ReadAsStringAsync();

                // Logs the full query and returns Status 0. IsSuccessStatusCode is not assigned in
                // this branch.
                if (string.IsNullOrWhiteSpace(msg))
                {
                    _logService.Error("Query:" + finalQuery + " Error:Server sent blank response");
                    return new StatusResponse<T>
                    {
                        Status = 0,
                        StatusMsg = "Server sent blank response"
                    };
                }

                // Unlike the post paths, Status here is always the HTTP code, because blank bodies
                // were already handled above.
                var statusResponse = new StatusResponse<T>
                {
                    Status = (int)response.StatusCode,
                    StatusMsg = msg,
                    IsSuccessStatusCode = response.IsSuccessStatusCode
                };

                ConnectionProvider.HandleStatusResponse(statusResponse);

                // Validation receives finalQuery, the real URL, rather than a separate log string.
                if (!ResponseValidator.Validate<T>(finalQuery, parameters, statusResponse, response, true))
                {
                    return statusResponse;
                }

                // The body must be a whole StatusResponse<T> document. After it is read,
                // IsSuccessStatusCode is overwritten with the HTTP result, because that flag
                // describes the transport, not the JSON.
                var resResult = JsonConvert.DeserializeObject<StatusResponse<T>>(msg, DefaultResultDeserializationSettings);
                resResult.IsSuccessStatusCode = response.IsSuccessStatusCode;
                return resResult;
            }
            catch (TaskCanceledException taskcancelled)
            {
                if (taskcancelled.CancellationToken.IsCancellationRequested && RestCallErrorLogManager.IsLogRequired(parameters, RestErrorType.Http))
                {
                    _logService.Error(taskcancelled, $"query=\"{finalQuery}\" timed out seconds={ConnectionProvider.HttpClientTimeOutSeconds}");
                }
                throw;
            }
            catch (HttpRequestException hreq)
            {
                var ex = hreq.InnerException;
                // Same as the non-generic paths: ConnectionProvider gets Status 407 and the caller
                // gets Status 0.
                if (ex != null && ex.Message.Contains("407"))//407 in message could appear in a message body, we need to do this check only then
                {
                    ConnectionProvider.HandleStatusResponse(new StatusResponse { Status = 407 });
                    return new StatusResponse<T>
                    {
                        Status = 0,
                        StatusMsg = ex.Message,
                        IsSuccessStatusCode = false
                    };
                }

                return new StatusResponse<T>
                {
                    Status = 0,
                    StatusMsg = hreq.Message,
                    IsSuccessStatusCode = false
                };
            }
            catch (Exception ex)
            {
                return new StatusResponse<T>
                {
                    Status = 0,
                    StatusMsg = ex.Message,
                    IsSuccessStatusCode = false
                };
            }
        }

        /// <summary>
        /// Reports whether a GET to StlxMeUrl through the D3 client returns a success status. Any
        /// exception from the request, including one from an invalid URL, gives false after a
        /// warning. ResponseHeadersRead lets the call finish as soon as the headers arrive, without
        /// buffering the body.
        /// </summary>
        public async Task<bool> CheckDirectoryAvailability()
        {
            // One 60-second source covers the whole call and is disposed in the finally block.
            var cts = new CancellationTokenSource(System.TimeSpan.FromSeconds(60));

            try
            {
                // GetD3Client runs outside the inner try, so an exception from it does not become
                // false; it propagates after the finally runs.
                var httpClient = ConnectionProvider.GetD3Client(StlxMeUrl);

                HttpResponseMessage response;
                try
                {
                    response = await httpClient.GetAsync(new Uri(StlxMeUrl), HttpCompletionOption.ResponseHeadersRead, cts.Token);
                }
                catch (Exception e)
                {
                    _logService.Warn(e, "It is not possible to check if Directory is enabled");
                    return false;
                }

                return response.IsSuccessStatusCode;
            }
            finally
            {
                cts?.Dispose();
            }

        }

        /// <summary>
        /// Fetches T from the directory service at StlxUrlBase/customUrl. Every failure returns
        /// null after a warning: a missing base URL, an error status other than 407, an exception,
        /// a blank body or JSON that won't deserialize. A 407 status is reported to
        /// ConnectionProvider, and its body is still read and deserialized.
        /// </summary>
        public async Task<T> GetFromDirectory<T>(string customUrl, CancellationToken cancellationToken = default) where T : class, new()
        {
            // Only null is checked here.
            if (StlxUrlBase == null)
            {
                _logService.Warn("Api value for communitySearchV1 is empty, Directory functionalities will not be available");
                return null;
            }

            // Joined with a single slash and no escaping, so customUrl must already be a valid
            // relative path.
            var finalQuery = StlxUrlBase + "/" + customUrl;
            var httpClient = ConnectionProvider.GetD3Client(finalQuery);

            HttpResponseMessage response = null;
            string msg;
            try
            {
                // A default token equals CancellationToken.None, so leaving out the argument
                // selects the 60-second timer. Any other token is used as given.
                if (cancellationToken == CancellationToken.None)
                {
                    using (var cts = new CancellationTokenSource(System.TimeSpan.FromSeconds(60)))
                        response = await httpClient.GetAsync(finalQuery, cts.Token);
                }
                else
                    response = await httpClient.GetAsync(finalQuery, cancellationToken);

                var code = (int)response.StatusCode;
                // Any 4xx or 5xx status stops here with null, except 407, which is reported and
                // then continues to the body read.
                if (code >= 400 && code <= 599)
                {
                    if (code == 407)
                    {
                        ConnectionProvider.HandleStatusResponse(new StatusResponse { Status = 407 });
                    }
                    else
                    {
                        _logService.Warn($"Query:{finalQuery} results in a {response.StatusCode} response");
                        return null;
                    }
                }

                msg = await response.Content.ReadAsStringAsync();
            }
            catch (Exception e)
            {
                // If an inner exception's message contains 407, it is reported before the warning.
                // Every exception still ends in null.
                var ex = e.InnerException;
                if (ex?.Message.Contains("407") == true)//407 in message could appear in a message body, we need to do this check only then
                {
                    ConnectionProvider.HandleStatusResponse(new StatusResponse { Status = 407 });
                }

                _logService.Warn(e, "Query:" + finalQuery);
                return null;
            }
            finally
            {
                // Disposes the response on every exit from the try, including the early null
                // returns. Only the body text is used afterwards.
                response?.Dispose();
            }

            if (string.IsNullOrWhiteSpace(msg))
            {
                _logService.Warn($"Query:{finalQuery} Error:Server sent blank response");
                return null;
            }

            try
            {
                // Uses the directory settings, which ignore unknown members. A body that is the
                // JSON literal null deserializes to null without an exception.
                return JsonConvert.DeserializeObject<T>(msg, DirectoryResultDeserializationSettings);
            }
            catch (Exception e)
            {
                _logService.Warn(e, "It is not possible to deserialize a successful response into type " + typeof(T).FullName + ", response content: " + msg);
                return null;
            }
        }

        /// <summary>
        /// Same pattern as GetFromDirectory, but against the backend script URL, with parameters in
        /// the query string and DefaultResultDeserializationSettings. The status check and body
        /// read sit outside the try, so an exception while reading the body reaches the caller
        /// instead of becoming null. Request exceptions, error statuses other than 407, blank
        /// bodies and JSON that won't deserialize all return null with a warning.
        /// </summary>
        private async Task<T> GetFromC9BackendWithParameters<T>(Dictionary<string, string> parameters, CancellationToken cancellationToken = default) where T : class, new()
        {
            var finalQuery = UriC9Rest + "/cloud9Scripts/wsCS.php?v2=true" + parameters.ToQueryString(false);
            var httpClient = ConnectionProvider.GetHttpClient(finalQuery);

            HttpResponseMessage response;
            try
            {
                if (cancellationToken == CancellationToken.None)
                {
                    using (var cts = new CancellationTokenSource(System.TimeSpan.FromSeconds(60)))
                        response = await httpClient.GetAsync(finalQuery, cts.Token);
                }
                else
                    response = await httpClient.GetAsync(finalQuery, cancellationToken);
            }
            catch (Exception e)
            {
                var ex = e.InnerException;
                if (ex?.Message.Contains("407") == true)//407 in message could appear in a message body, we need to do this check only then
                {
                    ConnectionProvider.HandleStatusResponse(new StatusResponse { Status = 407 });
                }

                _logService.Warn(e, "Query:" + finalQuery);
                return null;
            }

            // A 407 falls through to the body read, so its content is parsed as T like a success.
            var code = (int)response.StatusCode;
            if (code >= 400 && code <= 599)
            {
                if (code == 407)
                {
                    ConnectionProvider.HandleStatusResponse(new StatusResponse { Status = 407 });
                }
                else
                {
                    _logService.Warn($"Query:{finalQuery} results in a {response.StatusCode} response");
                    return null;
                }
            }

            var msg = await response.Content.ReadAsStringAsync();
            if (string.IsNullOrWhiteSpace(msg))
            {
                _logService.Warn($"Query:{finalQuery} Error:Server sent blank response");
                return null;
            }

            try
            {
                return JsonConvert.DeserializeObject<T>(msg, DefaultResultDeserializationSettings);
            }
            catch (Exception e)
            {
                _logService.Warn(e, "It is not possible to deserialize a successful response into type " + typeof(T).FullName + ", response content: " + msg);
                return null;
            }
        }

        /// <summary>
        /// Returns the parsed StatusResponse&lt;Group&gt;, or null for any failure that
        /// GetFromC9BackendWithParameters absorbs, so callers must check for null.
        /// </summary>
        public async Task<StatusResponse<Group>> GetUserGroups(CancellationToken cancellationToken = default)
        {
            return await GetFromC9BackendWithParameters<StatusResponse<Group>>(UserGroupsGetParameters, cancellationToken);
        }

        /// <summary>
        /// Expects the body to be a bare JSON array of users rather than a StatusResponse wrapper.
        /// Returns null on failure.
        /// </summary>
        public async Task<List<VisibleUserDto>> GetAllVisibleUsers(CancellationToken cancellationToken = default)
        {
            return await GetFromC9BackendWithParameters<List<VisibleUserDto>>(VisibleUsersGetParameters, cancellationToken);
        }

        /// <summary>
        /// Same as GetAllVisibleUsers but for contacts, using the shared-contacts parameters.
        /// </summary>
        public async Task<List<ContactGetDto>> GetContacts(CancellationToken cancellationToken = default)
        {
            return await GetFromC9BackendWithParameters<List<ContactGetDto>>(SharedContactsParameters, cancellationToken);
        }

        /// <summary>
        /// Posts the contact as camel-case JSON through PostAsyncJson. A null result is replaced by
        /// a response with IsSuccessStatusCode false, so the caller never receives null from this
        /// method.
        /// </summary>
        public async Task<StatusResponse> CreateContact(ContactPostDto contact)
        {
            // Copies the shared table before adding the flag, so SharedContactsParameters itself
            // never gains createSpeedDial. The flag uses bool.ToString: an extension of 1001 sends
            // True, while null, empty or whitespace sends False.
            var parameters = new Dictionary<string, string>(SharedContactsParameters) { { "createSpeedDial", (!string.IsNullOrWhiteSpace(contact.DefaultOutboundExtension)).ToString() } };
            var json = JsonConvert.SerializeObject(contact, DefaultSerializationSettings);
            var response = await PostAsyncJson(parameters, json, string.Empty);
            response ??= new StatusResponse() { IsSuccessStatusCode = false };

            return response;
        }

        /// <summary>
        /// PUT of the edited contact. contact.Id goes into the URL as contactId, and the DTO is
        /// serialized into the body. A null result becomes a failed response.
        /// </summary>
        public async Task<StatusResponse> EditContact(ContactPutDto contact)
        {
            var parameters = new Dictionary<string, string>(SharedContactsParameters) { { "contactId", contact.Id.ToString() } };

            var json = JsonConvert.SerializeObject(contact, DefaultSerializationSettings);
            var response = await PutAsyncJson(parameters, json, string.Empty);
            response ??= new StatusResponse() { IsSuccessStatusCode = false };

            return response;
        }

        /// <summary>
        /// Same flow as EditContact, but with action speedDial.
        /// </summary>
        public async Task<StatusResponse> EditContactSpeedDial(ContactSpeedDialPutDto contact)
        {
            var parameters = new Dictionary<string, string>(EditContactSpeedDialPutParameters) { { "contactId", contact.Id.ToString() } };

            var json = JsonConvert.SerializeObject(contact, DefaultSerializationSettings);
            var response = await PutAsyncJson(parameters, json, string.Empty);
            response ??= new StatusResponse() { IsSuccessStatusCode = false };

            return response;
        }

        /// <summary>
        /// Same flow as EditContact, but with action share.
        /// </summary>
        public async Task<StatusResponse> ShareContact(ContactSharePutDto contact)
        {
            var parameters = new Dictionary<string, string>(ShareContactPutParameters) { { "contactId", contact.Id.ToString() } };

            var json = JsonConvert.SerializeObject(contact, DefaultSerializationSettings);
            var response = await PutAsyncJson(parameters, json, string.Empty);
            response ??= new StatusResponse() { IsSuccessStatusCode = false };

            return response;
        }

        /// <summary>
        /// Sends DELETE with contactId in the query string and returns the raw response. There is
        /// no exception handling, so network failures reach the caller, who also owns disposal of
        /// the response.
        /// </summary>
        public async Task<HttpResponseMessage> DeleteContact(ContactDeleteDto contact)
        {
            var parameters = new Dictionary<string, string>(SharedContactsParameters) { { "contactId", contact.Id.ToString() } };

            return await DeleteAsync(parameters);
        }

        /// <summary>
        /// GET counterpart of PostAsyncSlim, with the same token, 407 and exception rules.
        /// customUrl replaces the whole URL, parameters included.
        /// </summary>
        public async Task<HttpResponseMessage> GetAsyncSlim(Dictionary<string, string> parameters, string customUrl = null, CancellationToken? cancellationToken = null)
        {
            var finalQuery = string.IsNullOrEmpty(customUrl) ? UriC9Rest + "/cloud9Scripts/wsCS.php?v2=true" + parameters.ToQueryString(false) : customUrl;
            

            try
            {
                HttpResponseMessage response;
                if (cancellationToken == null)
                {
                    using (var cts = new CancellationTokenSource(System.TimeSpan.FromSeconds(60)))
                    response = await ConnectionProvider.GetHttpClient(finalQuery).GetAsync(finalQuery, cts.Token);
                }
                else
                    response = await ConnectionProvider.GetHttpClient(finalQuery).GetAsync(finalQuery, cancellationToken.Value);

       
                if (response.StatusCode == System.Net.HttpStatusCode.ProxyAuthenticationRequired)
                {
                    ConnectionProvider.HandleStatusResponse(new StatusResponse { Status = 407 });
                }
                return response;
            }
            catch (HttpRequestException hreq)
            {
                var ex = hreq.InnerException;
                if (ex != null && ex.Message.Contains("407"))//407 in message could appear in a message body, we need to do this check only then
                {
                    ConnectionProvider.HandleStatusResponse(new StatusResponse { Status = 407 });
                }
                return HttpResponseFromException(hreq, HttpMethod.Get, finalQuery);
            }
        }

        /// <summary>
        /// PUT with the parameters in the body, url-encoded by default or produced by
        /// encodeUrlContent when one is given. Apart from that it behaves like the non-generic
        /// PostAsync. A failed validation returns the raw wrapper, a passed one goes through
        /// SafeDeserializeAsync, errors give Status 0 and a timeout is rethrown.
        /// </summary>
        public async Task<StatusResponse> PutAsync(Dictionary<string, string> parameters, string errorMsgWhenFailDeserialize, bool validate = true, string customUrl = null, bool retry = false, Func<IEnumerable<KeyValuePair<string, string>>, HttpContent> encodeUrlContent = null, CancellationTokenSource cancellationTokenSource = null)
        {
            var query = string.IsNullOrEmpty(customUrl) ? UriC9Rest + "/cloud9Scripts/wsCS.php?v2=true" : customUrl;
            var queryLog = "[" + query + "], with params=[" + parameters.ToQueryString(true) + "]";
            try
            {
                HttpResponseMessage result;
                if (retry)
                {
                    var retryPolicy = PollyRetry.RetryPolicy(RateLimitService, parameters, query, true, null, null);

                    result = await retryPolicy.ExecuteAsync(async (context) =>
                    {
                        var httpclient = ConnectionProvider.GetHttpClient(query);
                        // encodeUrlContent receives the parameter dictionary, and its HttpContent
                        // becomes the body. It is called again on every retry attempt.
                        var requestMessage = new HttpRequestMessage(HttpMethod.Put, query)
                        {
                            Content = encodeUrlContent == null ? new FormUrlEncodedContent(parameters) : encodeUrlContent.Invoke(parameters),
                        };
                        AppendRetryHeaders(requestMessage.Headers, (int)context["retryAttempts"], PollyRetry.GetRetryTime(context));
                        PreProcessRequest(requestMessage.Headers, parameters);

                        if (cancellationTokenSource == null)
                        {
                            // When no source is given, each attempt gets its own 60-second timer.
                            return await httpclient.SendAsync(requestMessage, new CancellationTokenSource(System.TimeSpan.FromSeconds(60)).Token);
                        }
                        return await httpclient.SendAsync(requestMessage, cancellationTokenSource.Token);


                    }, new Dictionary<string, object>()
                    {
                        {"retryAttempts", 0},
                        {"originalAttemptTime", DateTime.Now }
                    });
                }
                else
                {
                    var httpclient = ConnectionProvider.GetHttpClient(query);
                    var requestMessage = new HttpRequestMessage(HttpMethod.Put, query)
                    {
                        Content = encodeUrlContent == null ? new FormUrlEncodedContent(parameters) : encodeUrlContent.Invoke(parameters),
                    };
                    PreProcessRequest(requestMessage.Headers, parameters);
                    if (cancellationTokenSource == null)
                    {
                        result = await httpclient.SendAsync(requestMessage, new CancellationTokenSource(System.TimeSpan.FromSeconds(60)).Token);
                    }
                    else
                    {
                        result = await httpclient.SendAsync(requestMessage, cancellationTokenSource.Token);
                    }
                }

                var responesContent = await result.Content.ReadAsStringAsync();
                var uiResponse = new StatusResponse
                {
                    Status = (int)(string.IsNullOrWhiteSpace(responesContent) ? 0 : result.StatusCode),
                    StatusMsg = string.IsNullOrWhiteSpace(responesContent) ? "Server sent blank response" : responesContent,
                    IsSuccessStatusCode = result.IsSuccessStatusCode
                };

                ConnectionProvider.HandleStatusResponse(uiResponse);

                if (!ResponseValidator.Validate(queryLog, parameters, uiResponse, result, validate))
                {
                    return uiResponse;
                }

                var response = await result.SafeDeserializeAsync(errorMsgWhenFailDeserialize, this.RestCallErrorLogManager, parameters);
                response.IsSuccessStatusCode = response.IsSuccessStatusCode;
                return response;
            }
            catch (TaskCanceledException taskcancelled)
            {
                if (taskcancelled.CancellationToken.IsCancellationRequested && RestCallErrorLogManager.IsLogRequired(parameters, RestErrorType.Http))
                {
                    _logService.Error(taskcancelled, $"query=\"{queryLog}\" timed out seconds={ConnectionProvider.HttpClientTimeOutSeconds}");
                }
                throw;
            }
            catch (HttpRequestException hreq)
            {
                var ex = hreq.InnerException;
                // Only reports 407 to ConnectionProvider. The caller always gets Status 0 with the
                // outer exception message.
                if (ex != null && ex.Message.Contains("407"))//407 in message could appear in a message body, we need to do this check only then
                {
                    var response = new StatusResponse
                    {
                        Status = 407,
                    };
                    ConnectionProvider.HandleStatusResponse(response);
                }

                return new StatusResponse
                {
                    Status = 0,
                    StatusMsg = hreq.Message,
                    IsSuccessStatusCode = false
                };

            }
            catch (Exception ex)
            {
                return new StatusResponse
                {
                    Status = 0,
                    StatusMsg = ex.Message,
                    IsSuccessStatusCode = false
                };
            }
        }

        /// <summary>
        /// Generic PUT that builds the request the same way as PutAsync. A blank body returns
        /// Status 0 with IsSuccessStatusCode taken from HTTP. A validated body is deserialized
        /// directly as StatusResponse&lt;T&gt;, and its IsSuccessStatusCode is then set from the
        /// HTTP result.
        /// </summary>
        public async Task<StatusResponse<T>> PutAsync<T>(Dictionary<string, string> parameters, string errorMsgWhenFailDeserialize, bool validate = true, string customUrl = null, bool retry = false, Func<IEnumerable<KeyValuePair<string, string>>, HttpContent> encodeUrlContent = null, CancellationTokenSource cancellationTokenSource = null)
        {
            var query = string.IsNullOrEmpty(customUrl) ? UriC9Rest + "/cloud9Scripts/wsCS.php?v2=true" : customUrl;
            var queryLog = "[" + query + "], with params=[" + parameters.ToQueryString(true) + "]";
            try
            {
                HttpResponseMessage result;
                if (retry)
                {
                    var retryPolicy = PollyRetry.RetryPolicy(RateLimitService, parameters, query, true, null, null);

                    result = await retryPolicy.ExecuteAsync(async (context) =>
                    {
                        var httpclient = ConnectionProvider.GetHttpClient(query);
                        var requestMessage = new HttpRequestMessage(HttpMethod.Put, query)
                        {
                            Content = encodeUrlContent == null ? new FormUrlEncodedContent(parameters) : encodeUrlContent.Invoke(parameters),
                        };
                        AppendRetryHeaders(requestMessage.Headers, (int)context["retryAttempts"], PollyRetry.GetRetryTime(context));
                        PreProcessRequest(requestMessage.Headers, parameters);

                        // In the retry path a missing source means no per-call token at all,
                        // unlike the 60-second default of the path without retry below.
                        if (cancellationTokenSource == null)
                        {
                            return await httpclient.SendAsync(requestMessage);
                        }
                        return await httpclient.SendAsync(requestMessage, cancellationTokenSource.Token);


                    }, new Dictionary<string, object>()
                    {
                        {"retryAttempts", 0},
                        {"originalAttemptTime", DateTime.Now }
                    });
                }
                else
                {
                    var httpclient = ConnectionProvider.GetHttpClient(query);
                    var requestMessage = new HttpRequestMessage(HttpMethod.Put, query)
                    {
                        Content = encodeUrlContent == null ? new FormUrlEncodedContent(parameters) : encodeUrlContent.Invoke(parameters),
                    };
                    PreProcessRequest(requestMessage.Headers, parameters);
                    if (cancellationTokenSource == null)
                    {
                        result = await httpclient.SendAsync(requestMessage, new CancellationTokenSource(System.TimeSpan.FromSeconds(60)).Token);
                    }
                    else
                    {
                        result = await httpclient.SendAsync(requestMessage, cancellationTokenSource.Token);
                    }
                }

                var msg = await result.Content.ReadAsStringAsync();

                // Logs the query and stops with Status 0 while keeping the HTTP success flag, so a
                // 204 with no body comes back as Status 0 with IsSuccessStatusCode true.
                if (string.IsNullOrWhiteSpace(msg))
                {
                    _logService.Error("Query:" + query + " Error: Server sent blank response");
                    return new StatusResponse<T>
                    {
                        Status = 0,
                        StatusMsg = "Server sent blank response",
                        IsSuccessStatusCode = result.IsSuccessStatusCode
                    };
                }

                var statusResponse = new StatusResponse<T>
                {
                    Status = (int)result.StatusCode,
                    StatusMsg = msg,
                    IsSuccessStatusCode = result.IsSuccessStatusCode
                };

                ConnectionProvider.HandleStatusResponse(statusResponse);

                // Validation receives query rather than queryLog.
                if (!ResponseValidator.Validate<T>(query, parameters, statusResponse, result, true))
                {
                    return statusResponse;
                }

                var response = JsonConvert.DeserializeObject<StatusResponse<T>>(msg, DefaultResultDeserializationSettings);
                response.IsSuccessStatusCode = result.IsSuccessStatusCode;
                return response;
            }
            catch (TaskCanceledException taskcancelled)
            {
                if (taskcancelled.CancellationToken.IsCancellationRequested && RestCallErrorLogManager.IsLogRequired(parameters, RestErrorType.Http))
                {
                    _logService.Error(taskcancelled, $"query=\"{queryLog}\" timed out seconds={ConnectionProvider.HttpClientTimeOutSeconds}");
                }
                throw;
            }
            catch (HttpRequestException hreq)
            {
                var ex = hreq.InnerException;
                if (ex != null && ex.Message.Contains("407"))//407 in message could appear in a message body, we need to do this check only then
                {
                    ConnectionProvider.HandleStatusResponse(new StatusResponse { Status = 407 });
                }

                return new StatusResponse<T>
                {
                    Status = 0,
                    StatusMsg = hreq.Message,
                    IsSuccessStatusCode = false
                };
            }
            catch (Exception ex)
            {
                return new StatusResponse<T>
                {
                    Status = 0,
                    StatusMsg = ex.Message,
                    IsSuccessStatusCode = false
                };
            }
        }

        /// <summary>
        /// Sends a DELETE, with parameters in the query string or to customUrl as given, after
        /// PreProcessRequest. It passes no timeout token, has no exception handling, and leaves the
        /// returned response for the caller to dispose.
        /// </summary>
        public async Task<HttpResponseMessage> DeleteAsync(Dictionary<string, string> parameters, string customUrl = null)
        {
            var uri = string.IsNullOrEmpty(customUrl) ? UriC9Rest + "/cloud9Scripts/wsCS.php?v2=true" + parameters.ToQueryString(false) : customUrl;
            var httpClient = ConnectionProvider.GetHttpClient(uri);

            var requestMessage = new HttpRequestMessage(HttpMethod.Delete, uri);
            PreProcessRequest(requestMessage.Headers, parameters);
            return await httpClient.SendAsync(requestMessage);
        }

        /// <summary>
        /// Blocking DELETE that waits on .Result, so failures arrive as AggregateException. It
        /// skips PreProcessRequest and uses parameters only to build the default URL.
        /// </summary>
        public HttpResponseMessage DeleteData(Dictionary<string, string> parameters, string customUrl = null)
        {
            var uri = string.IsNullOrEmpty(customUrl) ? UriC9Rest + "/cloud9Scripts/wsCS.php?v2=true" + parameters.ToQueryString(false) : customUrl;
            return ConnectionProvider.GetHttpClient(uri).DeleteAsync(uri).Result;
        }


        /// <summary>
        /// Logs failures from the blocking methods, where .Result wraps task exceptions in
        /// AggregateException. A non-aggregate exception is logged as an error and absorbed. For an
        /// AggregateException, Handle marks as handled only a TaskCanceledException whose token has
        /// not reported cancellation. Any other inner exception makes Handle throw a new
        /// AggregateException, which escapes the calling catch block; for example, an
        /// HttpRequestException wrapped by .Result is rethrown instead of becoming a Status 0
        /// result.
        /// </summary>
        private void HandleAggregateExceptionWithTimeOut(Exception e, string restCall)
        {

            if (!(e is AggregateException aggregateException))
            {
                _logService.Error(e, $"Query:{restCall}, Exception:{e}");
                return;
            }

            aggregateException.Handle((x) =>
            {
                var taskcancelled = x as TaskCanceledException;
                if (taskcancelled == null || taskcancelled.CancellationToken.IsCancellationRequested)
                {
                    return false;
                }
                // Logs the whole aggregate once for each matching inner exception.
                _logService.Error(aggregateException, $"Query:{restCall} timed out after {ConnectionProvider.HttpClientTimeOutSeconds} seconds");
                return true;
            });
        }

        /// <summary>
        /// Blocking version of GetAsync&lt;T&gt;, with no retry, no token and no
        /// HandleStatusResponse call. A blank body gives Status 0 and a failed validation gives the
        /// raw wrapper. A validated body is deserialized as StatusResponse&lt;T&gt; and returned
        /// without IsSuccessStatusCode being set from the HTTP result.
        /// </summary>
        public StatusResponse<T> GetData<T>(Dictionary<string, string> parameters, string errorMsgWhenFailDeserialize, string fullCustomUrlIncludingParams = null)
        {
            string finalQuery = string.IsNullOrEmpty(fullCustomUrlIncludingParams) ? UriC9Rest + "/cloud9Scripts/wsCS.php?v2=true" + parameters.ToQueryString(false) : fullCustomUrlIncludingParams;
            
            try
            {
                var httpClient = ConnectionProvider.GetHttpClient(finalQuery);

                var requestMessage = new HttpRequestMessage(HttpMethod.Get, finalQuery);
                PreProcessRequest(requestMessage.Headers, parameters);
                // Blocks the calling thread until the response arrives. Exceptions come wrapped in
                // AggregateException, which the catch below passes to
                // HandleAggregateExceptionWithTimeOut.
                var response = httpClient.SendAsync(requestMessage).Result;

                string msg = response.Content.ReadAsStringAsync().Result;

                if (string.IsNullOrWhiteSpace(msg))
                {
                    _logService.Error("Query:" + finalQuery + " Error:Server sent blank response");
                    return new StatusResponse<T>
                    {
                        Status = 0,
                        StatusMsg = "Server sent blank response"
                    };
                }

                var statusResponse = new StatusResponse<T>
                {
                    Status = (int)response.StatusCode,
                    StatusMsg = msg,
                    IsSuccessStatusCode = response.IsSuccessStatusCode
                };
                if (!ResponseValidator.Validate<T>(finalQuery, parameters, statusResponse, response, true))
                {
                    return statusResponse;
                }
                return JsonConvert.DeserializeObject<StatusResponse<T>>(msg, DefaultResultDeserializationSettings);
            }
            catch (Exception e)
            {
                // Returns Status 0 only if the helper doesn't throw;
                // HandleAggregateExceptionWithTimeOut decides which exceptions escape.
                HandleAggregateExceptionWithTimeOut(e, finalQuery);
                return new StatusResponse<T>
                {
                    Status = 0,
                    StatusMsg = e.Message
                };
            }
        }

        /// <summary>
        /// Blocking form post built by CreateMessageHeaderRequest. When a Polly Context is passed,
        /// its retryAttempts value, which must be an int, and its retry time are added as headers
        /// before PreProcessRequest runs. The raw wrapper gets no IsSuccessStatusCode, and
        /// HandleStatusResponse is not called.
        /// </summary>
        public StatusResponse<T> PostData<T>(Dictionary<string, string> parameters, string errorMsgWhenFailDeserialize, string customUrl = null, MessageHeaderType messageHeaderType = MessageHeaderType.None, Context pollyContext = null)
        {
            var query = string.IsNullOrEmpty(customUrl) ? UriC9Rest + "/cloud9Scripts/wsCS.php?v2=true" : customUrl;
            var queryLog = "[" + query + "], with params=[" + parameters.ToQueryString(true) + "]";
            try
            {
                var httpClient = ConnectionProvider.GetHttpClient(query);

                var requestMessage = CreateMessageHeaderRequest(query, parameters, messageHeaderType);
                if (pollyContext != null)
                {
                    AppendRetryHeaders(requestMessage.Headers, (int)pollyContext["retryAttempts"], PollyRetry.GetRetryTime(pollyContext));
                }
                PreProcessRequest(requestMessage.Headers, parameters);
                
                var result = httpClient.SendAsync(requestMessage).Result;
                var responesContent = result.Content.ReadAsStringAsync().Result;

                var statusResponse = new StatusResponse<T>
                {
                    Status = (int)(string.IsNullOrWhiteSpace(responesContent) ? 0 : result.StatusCode),
                    StatusMsg = string.IsNullOrWhiteSpace(responesContent) ? "Server sent blank response" : responesContent
                };

                if (!ResponseValidator.Validate<T>(queryLog, parameters, statusResponse, result, true))
                {
                    return statusResponse;
                }

                // Deserialization is awaited through .Result as well, so its exceptions also
                // arrive wrapped.
                var response = result.SafeDeserializeAsync<T>(errorMsgWhenFailDeserialize, RestCallErrorLogManager, parameters).Result;

                return response;
            }
            catch (Exception e)
            {
                HandleAggregateExceptionWithTimeOut(e, queryLog);
                return new StatusResponse<T>
                {
                    Status = 0,
                    StatusMsg = e.Message
                };
            }
        }

        /// <summary>
        /// Blocking url-encoded post. handle401 is passed to Validate in the position where the
        /// async methods pass validate. The blank-body message here starts with an Error: prefix,
        /// and IsSuccessStatusCode is not set on the raw wrapper.
        /// </summary>
        public StatusResponse PostData(Dictionary<string, string> parameters, string errorMsgWhenFailDeserialize, bool handle401 = true, string customUrl = null)
        {
            var query = string.IsNullOrEmpty(customUrl) ? UriC9Rest + "/cloud9Scripts/wsCS.php?v2=true" : customUrl;
            var queryLog = "[" + query + "], with params=[" + parameters.ToQueryString(true) + "]";
            try
            {
                var httpClient = ConnectionProvider.GetHttpClient(query);
                var content = new FormUrlEncodedContent(parameters);

                var requestMessage = new HttpRequestMessage(HttpMethod.Post, query) { Content = content };
                PreProcessRequest(requestMessage.Headers, parameters);
                var result = httpClient.SendAsync(requestMessage).Result;
                var responesContent = result.Content.ReadAsStringAsync().Result;

                var statusResponse = new StatusResponse
                {
                    Status = (int)(string.IsNullOrWhiteSpace(responesContent) ? 0 : result.StatusCode),
                    StatusMsg = string.IsNullOrWhiteSpace(responesContent) ? "Error:Server send blank response" : responesContent

                };

                if (!ResponseValidator.Validate(queryLog, parameters, statusResponse, result, handle401))
                {
                    return statusResponse;
                }

                var msg = result.SafeDeserializeAsync(errorMsgWhenFailDeserialize, RestCallErrorLogManager, parameters).Result;

                return msg;
            }
            catch (Exception e)
            {
                HandleAggregateExceptionWithTimeOut(e, queryLog);
                return new StatusResponse
                {
                    Status = 0,
                    StatusMsg = e.Message
                };
            }
        }


        /// <summary>
        /// Blocking PUT with the same body options as PutAsync. Unlike PostData, it sets
        /// IsSuccessStatusCode on the raw wrapper. It doesn't call HandleStatusResponse.
        /// </summary>
        public StatusResponse PutData(Dictionary<string, string> parameters, string errorMsgWhenFailDeserialize, bool handle401 = true, string customUrl = null, Func<IEnumerable<KeyValuePair<string, string>>, HttpContent> encodeUrlContent = null)
        {
            var query = string.IsNullOrEmpty(customUrl) ? UriC9Rest + "/cloud9Scripts/wsCS.php?v2=true" : customUrl;
            var queryLog = "[" + query + "], with params=[" + parameters.ToQueryString(true) + "]";
            try
            {
                var httpClient = ConnectionProvider.GetHttpClient(query);

                var requestMessage = new HttpRequestMessage(HttpMethod.Put, query)
                {
                    Content = encodeUrlContent == null ? new FormUrlEncodedContent(parameters) : encodeUrlContent.Invoke(parameters),
                };
                PreProcessRequest(requestMessage.Headers, parameters);

                var result = httpClient.SendAsync(requestMessage).Result;
                var responesContent = result.Content.ReadAsStringAsync().Result;

                var statusResponse = new StatusResponse
                {
                    Status = (int)(string.IsNullOrWhiteSpace(responesContent) ? 0 : result.StatusCode),
                    StatusMsg = string.IsNullOrWhiteSpace(responesContent) ? "Error:Server send blank response" : responesContent,
                    IsSuccessStatusCode = result.IsSuccessStatusCode
                };

                if (!ResponseValidator.Validate(queryLog, parameters, statusResponse, result, handle401))
                {
                    return statusResponse;
                }

                return result.SafeDeserializeAsync(errorMsgWhenFailDeserialize, RestCallErrorLogManager, parameters).Result;
            }
            catch (Exception e)
            {
                HandleAggregateExceptionWithTimeOut(e, queryLog);
                return new StatusResponse
                {
                    Status = 0,
                    StatusMsg = e.Message
                };
            }
        }

        /// <summary>
        /// Generic blocking PUT that deserializes through SafeDeserializeAsync, whereas
        /// PutAsync&lt;T&gt; parses the body directly as StatusResponse&lt;T&gt;.
        /// </summary>
        public StatusResponse<T> PutData<T>(Dictionary<string, string> parameters, string errorMsgWhenFailDeserialize, bool handle401 = true, string customUrl = null, Func<IEnumerable<KeyValuePair<string, string>>, HttpContent> encodeUrlContent = null)
        {
            var query = string.IsNullOrEmpty(customUrl) ? UriC9Rest + "/cloud9Scripts/wsCS.php?v2=true" : customUrl;
            var queryLog = "[" + query + "], with params=[" + parameters.ToQueryString(true) + "]";
            try
            {
                var httpClient = ConnectionProvider.GetHttpClient(query);

                var requestMessage = new HttpRequestMessage(HttpMethod.Put, query)
                {
                    Content = encodeUrlContent == null ? new FormUrlEncodedContent(parameters) : encodeUrlContent.Invoke(parameters),
                };
                PreProcessRequest(requestMessage.Headers, parameters);

                var result = httpClient.SendAsync(requestMessage).Result;
                var responesContent = result.Content.ReadAsStringAsync().Result;

                var statusResponse = new StatusResponse<T>
                {
                    Status = (int)(string.IsNullOrWhiteSpace(responesContent) ? 0 : result.StatusCode),
                    StatusMsg = string.IsNullOrWhiteSpace(responesContent) ? "Error:Server send blank response" : responesContent,
                    IsSuccessStatusCode = result.IsSuccessStatusCode
                };

                if (!ResponseValidator.Validate<T>(queryLog, parameters, statusResponse, result, handle401))
                {
                    return statusResponse;
                }

                return result.SafeDeserializeAsync<T>(errorMsgWhenFailDeserialize, RestCallErrorLogManager, parameters).Result;
            }
            catch (Exception e)
            {
                HandleAggregateExceptionWithTimeOut(e, queryLog);
                return new StatusResponse<T>
                {
                    Status = 0,
                    StatusMsg = e.Message
                };
            }
        }

        /// <summary>
        /// Same flow as the string-body PostAsync&lt;T&gt;, but sent as PATCH. Parameters go in the
        /// query string and content is sent as a text body, with no cancellation token. The
        /// response is validated, then passed to SafeDeserializeAsync.
        /// </summary>
        public async Task<StatusResponse<T>> PatchAsync<T>(Dictionary<string, string> parameters, string errorMsgWhenFailDeserialize, string content, bool handle401 = true)
        {
            var query = UriC9Rest + "/cloud9Scripts/wsCS.php?v2=true" + parameters.ToQueryString(false);
            var queryLog = UriC9Rest + "/cloud9Scripts/wsCS.php?v2=true" + parameters.ToQueryString(true);
            try
            {
                var httpClient = ConnectionProvider.GetHttpClient(query);

                var requestMessage = new HttpRequestMessage(new HttpMethod("PATCH"), query) { Content = new StringContent(content) };
                PreProcessRequest(requestMessage.Headers, parameters);
                var result = await httpClient.SendAsync(requestMessage);

                if (result != null)
                {
                    var responesContent = await result.Content.ReadAsStringAsync();

                    var uiresponse = new StatusResponse<T>
                    {
                        Status = (int)(string.IsNullOrWhiteSpace(responesContent) ? 0 : result.StatusCode),
                        IsSuccessStatusCode = result.IsSuccessStatusCode,
                        StatusMsg = string.IsNullOrWhiteSpace(responesContent) ? "Server sent blank response" : responesContent,
                    };

                    ConnectionProvider.HandleStatusResponse(uiresponse);

                    if (!ResponseValidator.Validate<T>(queryLog, parameters, uiresponse, result, true))
                    {
                        return uiresponse;
                    }
                }

                return await result.SafeDeserializeAsync<T>(errorMsgWhenFailDeserialize, RestCallErrorLogManager, parameters);
            }
            catch (TaskCanceledException taskcancelled)
            {
                if (taskcancelled.CancellationToken.IsCancellationRequested && RestCallErrorLogManager.IsLogRequired(parameters, RestErrorType.Http))
                {
                    _logService.Error(taskcancelled, $"query=\"{queryLog}\" timed out seconds={ConnectionProvider.HttpClientTimeOutSeconds}");
                }
                throw;
            }
            catch (HttpRequestException hreq)
            {
                var ex = hreq.InnerException;
                if (ex != null && ex.Message.Contains("407"))//407 in message could appear in a message body, we need to do this check only then
                {
                    var response = new StatusResponse
                    {
                        Status = 407,
                        StatusMsg = ex.Message
                    };
                    ConnectionProvider.HandleStatusResponse(response);

                    return new StatusResponse<T>
                    {
                        Status = 0,
                        StatusMsg = ex.Message,
                        IsSuccessStatusCode = false
                    };
                }
                else
                {
                    return new StatusResponse<T>
                    {
                        Status = 0,
                        StatusMsg = hreq.Message,
                        IsSuccessStatusCode = false
                    };
                }
            }
            catch (Exception ex)
            {
                return new StatusResponse<T>
                {
                    Status = 0,
                    StatusMsg = ex.Message,
                    IsSuccessStatusCode = false
                };
            }
        }
        /// <summary>
        /// Runs the blocking PutData through the injected TaskFactory and awaits it, so any
        /// exception that escapes PutData is rethrown by the await.
        /// </summary>
        [Obsolete("Use PutAsync")]
        public async Task<StatusResponse> PutDataAsync(Dictionary<string, string> parameters, string errorMsgWhenFailDeserialize, bool handle401 = true, string customUrl = null)
        {
            return await TaskFactory.StartNew(() => PutData(parameters, errorMsgWhenFailDeserialize, handle401, customUrl));
        }
    }
}
