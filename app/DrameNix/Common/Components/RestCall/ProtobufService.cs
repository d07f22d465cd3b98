/*
 * Sends GET, PUT, POST and DELETE requests to the REST server with protobuf bodies and turns each
 * reply into a StatusResponse<T> carrying at most one decoded message. Unless a custom URL is
 * given, the address is UriC9Rest plus a fixed script path and the parameters as a query string.
 * Before sending, every request goes through PreProcessRequest, which throws while its cmd/action
 * key is rate limited. PUT and POST can instead run inside a Polly retry policy that also stamps
 * retry headers. Replies go to ConnectionProvider.HandleStatusResponse and then ResponseValidator,
 * and only validated replies are deserialized.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using C9Logging.Contracts;
using DrariRia;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Concurrency;
using DrameNix.Common.Extensions;
using DrameNix.Common.Models;
using Google.Protobuf;
using Polly;

namespace DrameNix.Common.Components.RestCall
{
    /// <summary>
    /// Adds only the protobuf request methods; dependencies and header helpers come from
    /// RestCallBase.
    /// </summary>
    public class ProtobufService : RestCallBase, IProtobufService
    {
        
        public ProtobufService(ILogService logService, IApplicationSettingsCacheService applicationSettingsCacheService, IConnectionProvider connectionProvider, ITaskFactory taskFactory, IStatusResponseValidator responseValidator, IApplicationParameters applicationParameters, IRestCallErrorLogManager restCallErrorLogManager, IRateLimitService rateLimitService, IUserInfoCacheService userInfoCacheService) : base(logService, applicationSettingsCacheService, connectionProvider, taskFactory, responseValidator, applicationParameters, restCallErrorLogManager, rateLimitService, userInfoCacheService)
        {

        }

        /// <summary>
        /// Opens the body stream before validation. If validation fails, the status response comes
        /// back without Data. Otherwise Data holds one message parsed from the stream, and a parse
        /// error lands in the general catch as a Status 0 response.
        /// </summary>
        public async Task<StatusResponse<T>> GetAsync<T>(Dictionary<string, string> parameters, string errorMsgWhenFailDeserialize, string fullCustomUrlIncludingParams = null, CancellationTokenSource cancellationTokenSource = null) where T : IMessage<T>, new()
        {
            // A non-empty custom URL is used unchanged. The parameters then only feed the headers
            // and the rate-limit key, not the address.
            var finalQuery = string.IsNullOrEmpty(fullCustomUrlIncludingParams) ? UriC9Rest + "/cloud9Scripts/wsCS.php?v2=true" + parameters.ToQueryString(false) : fullCustomUrlIncludingParams;

            try
            {
                var httpClient =  ConnectionProvider.GetHttpClient(finalQuery);

                var httpRequestMessage = new HttpRequestMessage(HttpMethod.Get, new Uri(finalQuery));
                // This runs inside the try, so a RateLimitException for a blocked key is caught by
                // the general catch. It comes back as Status 0 with the exception text instead of
                // propagating.
                PreProcessRequest(httpRequestMessage.Headers, parameters);

                var result = cancellationTokenSource == null ? await httpClient.SendAsync(httpRequestMessage) : await httpClient.SendAsync(httpRequestMessage, cancellationTokenSource.Token);
                using (var contentStream = await result.Content.ReadAsStreamAsync())
                {

                    var statusResponse = new StatusResponse<T> { Status = (int)result.StatusCode, IsSuccessStatusCode = result.IsSuccessStatusCode };
                    // The status is reported to the connection provider before validation, so
                    // failing codes reach it as well.
                    ConnectionProvider.HandleStatusResponse(statusResponse);

                    if (!ResponseValidator.Validate<T>(finalQuery, parameters, statusResponse, result)) return statusResponse;

                    statusResponse.Data = new List<T>() { contentStream.DeSerialize<T>() };

                    return statusResponse;
                }
            }
            catch (TaskCanceledException ex)
            {
                // Logging happens only when the exception's token reports cancellation and the
                // error log manager wants HTTP errors for these parameters. The exception is
                // rethrown either way, so callers must handle cancellation.
                if (ex.CancellationToken.IsCancellationRequested && RestCallErrorLogManager.IsLogRequired(parameters, RestErrorType.Http))
                {
                    _logService.Error(ex, $"query=\"{finalQuery}\" timed out seconds={ConnectionProvider.HttpClientTimeOutSeconds}");
                }

                throw;
            }
            catch (HttpRequestException ex)
            {
                var innerException = ex.InnerException;
                // A proxy-authentication failure is recognised only by "407" in the inner
                // exception's message. The provider is told of a 407 status, while the caller gets
                // Status 0 and the inner message.
                if (innerException != null && innerException.Message.Contains("407"))
                {
                    ConnectionProvider.HandleStatusResponse(new StatusResponse { Status = 407 });
                    return new StatusResponse<T> { Status = 0, StatusMsg = innerException.Message, IsSuccessStatusCode = false };
                }

                return new StatusResponse<T> { Status = 0, StatusMsg = ex.Message, IsSuccessStatusCode = false };
            }
            catch (Exception ex)
            {
                return new StatusResponse<T> { Status = 0, StatusMsg = ex.Message, IsSuccessStatusCode = false };
            }
        }

        /// <summary>
        /// With retry set, the policy is built with retryNonSuccessReturn false, one retry and no
        /// wait function. Otherwise exactly one attempt is sent.
        /// </summary>
        public async Task<StatusResponse<T>> PutAsync<T>(Dictionary<string, string> parameters, IMessage data, string errorMsgWhenFailDeserialize, bool validate = true, string customUrl = null, bool retry = false, CancellationTokenSource cancellationTokenSource = null)
            where T : IMessage<T>, new()
        {
            var query = string.IsNullOrEmpty(customUrl) ? UriC9Rest + "/cloud9Scripts/wsCS.php?v2=true" + parameters.ToQueryString(false) : customUrl;
            var queryLog = $"[{query}], with params=[{parameters.ToQueryString(true)}]";
            try
            {
                HttpResponseMessage result = null;
                // The body is serialized once, and the same content object is attached to each
                // attempt's request.
                var content = data.ToByteContent();
                if (retry)
                {
                    // The context seeds retryAttempts as an int, which the lambda casts back. Any
                    // other type stored there would throw InvalidCastException.
                    result = await PollyRetry.RetryPolicy(RateLimitService, parameters, query, false, 1, null).ExecuteAsync(async context =>
                        {
                            var httpClient = ConnectionProvider.GetHttpClient(query);
                            // A new HttpRequestMessage is built per attempt because HttpClient
                            // will not send the same request instance twice.
                            var httpRequestMessage = new HttpRequestMessage(HttpMethod.Put, new Uri(query)) { Content = content };
                            AppendRetryHeaders(httpRequestMessage.Headers, (int)context["retryAttempts"], PollyRetry.GetRetryTime(context));
                            // PreProcessRequest runs on every attempt, so a key that became
                            // blocked between attempts throws before the next send.
                            PreProcessRequest(httpRequestMessage.Headers, parameters);
                            return cancellationTokenSource == null ? await httpClient.SendAsync(httpRequestMessage) : await httpClient.SendAsync(httpRequestMessage, cancellationTokenSource.Token);
                        }, new Dictionary<string, object>() { { "retryAttempts", 0 }, { "originalAttemptTime", DateTime.Now } }
                    );
                }
                else
                {

                    var httpClient = ConnectionProvider.GetHttpClient(query);
                    var httpRequestMessage = new HttpRequestMessage(HttpMethod.Put, new Uri(query)) { Content = content };
                    PreProcessRequest(httpRequestMessage.Headers, parameters);

                    result = cancellationTokenSource == null ? await httpClient.SendAsync(httpRequestMessage) : await httpClient.SendAsync(httpRequestMessage, cancellationTokenSource.Token);
                }

                // Status reporting, validation and protobuf decoding are shared with POST and
                // DELETE through ProcessResponse.
                return await ProcessResponse<T>(errorMsgWhenFailDeserialize, parameters, result, queryLog);
            }
            catch (TaskCanceledException ex)
            {
                if (ex.CancellationToken.IsCancellationRequested && RestCallErrorLogManager.IsLogRequired(parameters, RestErrorType.Http))
                {
                    _logService.Error(ex, $"query=\"{queryLog}\" timed out seconds={ConnectionProvider.HttpClientTimeOutSeconds}");
                }

                // A bare throw keeps the original stack trace. The later catch clauses of this
                // same try do not see the rethrown exception.
                throw;
            }
            catch (HttpRequestException ex)
            {
                var innerException = ex.InnerException;
                // Unlike GET and DELETE, this path returns the outer exception's message, not the
                // inner one.
                if (innerException != null && innerException.Message.Contains("407"))
                {
                    ConnectionProvider.HandleStatusResponse(new StatusResponse { Status = 407 });
                }

                return new StatusResponse<T> { Status = 0, StatusMsg = ex.Message, IsSuccessStatusCode = false };
            }
            catch (Exception ex)
            {
                return new StatusResponse<T> { Status = 0, StatusMsg = ex.Message, IsSuccessStatusCode = false };
            }
        }

        /// <summary>
        /// retryNonSuccessReturn, retries and waitFunc go to the retry policy as given.
        /// messageHeaderType selects an optional DORBEDEX-Content-Type header. Every request is a
        /// POST built by CreateMessageHeaderRequest.
        /// </summary>
        public async Task<StatusResponse<T>> PostAsync<T>(Dictionary<string, string> parameters, IMessage data, string errorMsgWhenFailDeserialize, bool validate = true, string customUrl = null, bool retry = false, bool retryNonSuccessReturn = false, int? retries = null, Func<TimeSpan, int, HttpResponseMessage, TimeSpan> waitFunc = null, CancellationTokenSource cancellationTokenSource = null, MessageHeaderType messageHeaderType = MessageHeaderType.None)
            where T : IMessage<T>, new()
        {
            var query = string.IsNullOrEmpty(customUrl) ? UriC9Rest + "/cloud9Scripts/wsCS.php?v2=true" + parameters.ToQueryString(false) : customUrl;
            var queryLog = $"[{query}], with params=[{parameters.ToQueryString(true)}]";
            try
            {
                var content = data.ToByteContent();
                HttpResponseMessage result = null;
                if (retry)
                {

                    result = await PollyRetry.RetryPolicy(RateLimitService, parameters, query, retryNonSuccessReturn, retries, waitFunc).ExecuteAsync(async context =>
                        {

                            var httpClient = ConnectionProvider.GetHttpClient(query);

                            // Adds the DORBEDEX-Content-Type header for Syslog or ActivityRecord
                            // bodies; None adds nothing.
                            var httpRequestMessage = CreateMessageHeaderRequest(query, content, messageHeaderType);
                            // The attempt count and the time PollyRetry.GetRetryTime derives from
                            // the context are sent as headers, so the server can tell retries from
                            // first attempts.
                            AppendRetryHeaders(httpRequestMessage.Headers, (int)context["retryAttempts"], PollyRetry.GetRetryTime(context));

                            PreProcessRequest(httpRequestMessage.Headers, parameters);

                            return cancellationTokenSource == null ? await httpClient.SendAsync(httpRequestMessage) : await httpClient.SendAsync(httpRequestMessage, cancellationTokenSource.Token);
                        }, new Dictionary<string, object>() { { "retryAttempts", 0 }, { "originalAttemptTime", DateTime.Now } }
                    );


                }
                else
                {
                    var httpClient = ConnectionProvider.GetHttpClient(query);

                    // Without retry, the request gets no retry headers but still gets the
                    // content-type marker and the rate-limit check.
                    var httpRequestMessage = CreateMessageHeaderRequest(query, content, messageHeaderType);

                    PreProcessRequest(httpRequestMessage.Headers, parameters);

                    result = cancellationTokenSource == null ? await httpClient.SendAsync(httpRequestMessage) : await httpClient.SendAsync(httpRequestMessage, cancellationTokenSource.Token);
                }


                return await ProcessResponse<T>(errorMsgWhenFailDeserialize, parameters, result, queryLog);
            }
            catch (TaskCanceledException ex)
            {
                if (ex.CancellationToken.IsCancellationRequested && RestCallErrorLogManager.IsLogRequired(parameters, RestErrorType.Http))
                {
                    _logService.Error(ex, $"query=\"{queryLog}\" timed out seconds={ConnectionProvider.HttpClientTimeOutSeconds}");
                }

                throw;
            }
            catch (HttpRequestException ex)
            {
                var innerException = ex.InnerException;
                if (innerException != null && innerException.Message.Contains("407"))
                {
                    // Unlike the other methods, POST returns Status 407 itself and hands this same
                    // object to the provider.
                    var statusResponse = new StatusResponse<T> { Status = 407, StatusMsg = innerException.Message, IsSuccessStatusCode = false };
                    ConnectionProvider.HandleStatusResponse(statusResponse);

                    return statusResponse;
                }

                return new StatusResponse<T> { Status = 0, StatusMsg = ex.Message, IsSuccessStatusCode = false };
            }
            catch (Exception ex)
            {
                return new StatusResponse<T> { Status = 0, StatusMsg = ex.Message, IsSuccessStatusCode = false };
            }
        }

        /// <summary>
        /// Takes no cancellation source and has no TaskCanceledException handler, so a timeout
        /// reaches the general catch and returns Status 0 instead of being rethrown. There is no
        /// retry path.
        /// </summary>
        public async Task<StatusResponse<T>> DeleteAsync<T>(Dictionary<string, string> parameters, string errorMsgWhenFailDeserialize, string customUrl = null) where T : IMessage<T>, new()
        {
            var query = string.IsNullOrEmpty(customUrl) ? UriC9Rest + "/cloud9Scripts/wsCS.php?v2=true" + parameters.ToQueryString(false) : customUrl;
            var queryLog = $"[{query}], with params=[{parameters.ToQueryString(true)}]";
            try
            {
                HttpResponseMessage result = null;

                var httpClient = ConnectionProvider.GetHttpClient(query);

                var httpRequestMessage = new HttpRequestMessage(HttpMethod.Delete, new Uri(query));
                PreProcessRequest(httpRequestMessage.Headers, parameters);

                result = await httpClient.SendAsync(httpRequestMessage);

                return await ProcessResponse<T>(errorMsgWhenFailDeserialize, parameters, result, queryLog);
            }
            catch (HttpRequestException ex)
            {
                var innerException = ex.InnerException;
                if (innerException != null && innerException.Message.Contains("407"))
                {
                    ConnectionProvider.HandleStatusResponse(new StatusResponse { Status = 407 });
                    return new StatusResponse<T> { Status = 0, StatusMsg = innerException.Message, IsSuccessStatusCode = false };
                }

                return new StatusResponse<T> { Status = 0, StatusMsg = ex.Message, IsSuccessStatusCode = false };
            }
            catch (Exception ex)
            {
                return new StatusResponse<T> { Status = 0, StatusMsg = ex.Message, IsSuccessStatusCode = false };
            }
        }

        /// <summary>
        /// Validation receives queryLog, which holds the URL and its parameters. Decoding, and
        /// reporting of decode failures, are left to SafeDeserializeProtobufAsync.
        /// </summary>
        private async Task<StatusResponse<T>> ProcessResponse<T>(string errorMsgWhenFailDeserialize, IDictionary<string, string> parameters, HttpResponseMessage result, string queryLog) where T : IMessage<T>, new()
        {
            if (result != null)
            {
                var statusResponse = new StatusResponse<T> { Status = (int)result.StatusCode, IsSuccessStatusCode = result.IsSuccessStatusCode };
                ConnectionProvider.HandleStatusResponse(statusResponse);

                return !ResponseValidator.Validate<T>(queryLog, parameters, statusResponse, result) ? statusResponse : await result.SafeDeserializeProtobufAsync<T>(errorMsgWhenFailDeserialize, RestCallErrorLogManager, parameters);
            }

            // A null response gives Status 0 with the caller's error text, or "Null Response" when
            // that text is null.
            return new StatusResponse<T> { Status = 0, StatusMsg = errorMsgWhenFailDeserialize ?? "Null Response", IsSuccessStatusCode = false };
        }
    }
}
