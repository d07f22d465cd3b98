/*
 * Wraps an HttpClient to send JSON, form-encoded, JSON string-array and protobuf requests and to
 * parse their responses. The public overloads fill in defaults and funnel into a few core methods.
 * Each core method hands a request-building lambda to SendAsyncWithPreProcessing, which rebuilds
 * and resends the request while the server answers 429. The inner SendAsync adds the content-type
 * header from ApiSettings and records the last status code and reason phrase. The optional
 * authenticator rewrites every freshly built request before it is sent. Synchronous variants block
 * on the async ones, and the status and rate-limit properties are instance state shared by every
 * call on one client.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using C9Automation.Tools;
using Google.Protobuf;
using Newtonsoft.Json;

namespace C9Automation.BackEndApis
{
    /// <summary>
    /// Calls on one instance share LastStatusCode, LastReasonPhrase and LastRetryAfter, so each
    /// holds whatever the most recently recorded response or 429 wait set.
    /// </summary>
    public class RestClient : IRestClient
    {
        /// <summary>
        /// May be null; when set, every request built by the send methods passes through
        /// AuthenticateRequestMessage just before sending, and the returned message replaces the
        /// one that was built.
        /// </summary>
        private readonly IAuthenticator _authenticator;

        /// <summary>
        /// Omits null members when serializing payloads and skips null values when deserializing
        /// responses; the JSON string-array path serializes without these settings.
        /// </summary>
        private readonly JsonSerializerSettings _jsonSettings = new()
        {
            NullValueHandling = NullValueHandling.Ignore
        };

        /// <summary>
        /// Relative endPoint values resolve against this client's BaseAddress; this class never
        /// disposes the client.
        /// </summary>
        private HttpClient HttpClient { get; set; }

        public Uri BaseAddress => HttpClient.BaseAddress;

        /// <summary>
        /// Set only after a response arrives, so it is null before the first response and keeps its
        /// previous value when a send throws.
        /// </summary>
        public HttpStatusCode? LastStatusCode { get; protected set; }

        public string LastReasonPhrase { get; protected set; }

        /// <summary>
        /// Starts at construction time, so a first 429 normally finds this window already passed
        /// and computes a fresh one.
        /// </summary>
        public DateTime? LastRetryAfter { get; protected set; } = DateTime.Now;

        private ApiSettings ApiSettings { get; }

        /// <summary>
        /// Uses the given HttpClient as it is; the authenticator is optional.
        /// </summary>
        public RestClient(ApiSettings apiSettings, HttpClient httpClient, IAuthenticator authenticator = null)
        {
            HttpClient = httpClient;
            _authenticator = authenticator;
            ApiSettings = apiSettings;
        }

        /// <summary>
        /// Obtains the client from HttpClientService for the base URI in apiSettings instead of
        /// taking one from the caller.
        /// </summary>
        public RestClient(ApiSettings apiSettings, IAuthenticator authenticator = null) : this(apiSettings,
            HttpClientService.GetHttpClient(
                apiSettings.GetBaseUri(), true), authenticator)
        {
        }

        #region Generic API Sending Methods, T is a class object 

        /// <summary>
        /// Core of the JSON overloads: the URL is endPoint with the query string from parameters
        /// appended directly (nothing when null), then the payload is attached and the request
        /// authenticated, and the body is deserialized into T. The status code is not checked here;
        /// it is only recorded in LastStatusCode.
        /// </summary>
        public async Task<T> SendAsync<T, TP>(
            HttpMethod method, string endPoint, IEnumerable<KeyValuePair<string, string>> parameters, TP payload,
            CancellationToken cancellationToken)
            where T : class
            where TP : class
        {
            var httpResponse = await SendAsyncWithPreProcessing(() =>
                {
                    HttpRequestMessage requestMessage = new(method, endPoint + (parameters == null ? "" : parameters.ToQueryString()));
                    requestMessage = AddPayloadToJsonRequestMessage(requestMessage, payload);
                    if (_authenticator != null) requestMessage = _authenticator.AuthenticateRequestMessage(requestMessage);

                    return requestMessage;
                }, cancellationToken);

            return GetPayloadFromJsonResponseMessage<T>(httpResponse);
        }

        /// <summary>
        /// Blocks on the async version; .Result wraps failures in AggregateException, so the first
        /// inner exception is rethrown to hand callers the underlying exception type.
        /// </summary>
        public T Send<T, TP>(
            HttpMethod method, string endPoint, IEnumerable<KeyValuePair<string, string>> parameters, TP payload)
            where T : class
            where TP : class
        {
            try
            {
                // A default token means this call cannot be cancelled.
                return SendAsync<T, TP>(method, endPoint, parameters, payload, new CancellationToken()).Result;
            }
            catch (AggregateException aggregateException)
            {
                throw aggregateException.InnerExceptions[0];
            }
        }

        public async Task<T> SendAsync<T, TP>(
            HttpMethod method, string endPoint, TP payload, CancellationToken cancellationToken)
            where T : class
            where TP : class
        {
            // Same as the full overload with no query parameters.
            return await SendAsync<T, TP>(method, endPoint, null, payload, cancellationToken);
        }

        public T Send<T, TP>(HttpMethod method, string endPoint, TP payload)
            where T : class
            where TP : class
        {
            return Send<T, TP>(method, endPoint, null, payload);
        }

        public async Task<T> SendAsync<T>(
            HttpMethod method, string endPoint, IEnumerable<KeyValuePair<string, string>> parameters,
            CancellationToken cancellationToken)
            where T : class
        {
            // A null payload attaches no body, but Accept: application/json is still added.
            return await SendAsync<T, object>(method, endPoint, parameters, null, cancellationToken);
        }

        public T Send<T>(HttpMethod method, string endPoint, IEnumerable<KeyValuePair<string, string>> parameters)
            where T : class
        {
            // Sends without a body; the response is still parsed as JSON into T.
            return Send<T, object>(method, endPoint, parameters, null);
        }

        public async Task<T> SendAsync<T>(
            HttpMethod method, string endPoint, CancellationToken cancellationToken)
            where T : class
        {
            return await SendAsync<T, object>(method, endPoint, null, null, cancellationToken);
        }

        public T Send<T>(HttpMethod method, string endPoint)
            where T : class
        {
            // Neither query string nor body; only endPoint and the method are used.
            return Send<T, object>(method, endPoint, null, null);
        }

        #endregion

        #region Generic API Sending Methods, No Return Object

        public async Task SendAsync<TP>(
            HttpMethod method, string endPoint, IEnumerable<KeyValuePair<string, string>> parameters, TP payload,
            CancellationToken cancellationToken)
            where TP : class
        {
            // Uses object as the response type, so the body is still read and parsed and then
            // discarded; a body that is not JSON still makes that parse throw.
            await SendAsync<object, TP>(method, endPoint, parameters, payload, cancellationToken);
        }

        public void Send<TP>(HttpMethod method, string endPoint, IEnumerable<KeyValuePair<string, string>> parameters,
            TP payload)
            where TP : class
        {
            // Synchronous form; failures are unwrapped from AggregateException by the Send it
            // calls.
            Send<object, TP>(method, endPoint, parameters, payload);
        }

        public async Task SendAsync<TP>(HttpMethod method, string endPoint, TP payload, CancellationToken cancellationToken)
            where TP : class
        {
            // No query parameters; the payload becomes the JSON body.
            await SendAsync<object, TP>(method, endPoint, null, payload, cancellationToken);
        }

        public void Send<TP>(HttpMethod method, string endPoint, TP payload)
            where TP : class
        {
            Send<object, TP>(method, endPoint, null, payload);
        }

        public async Task SendAsync(
            HttpMethod method, string endPoint, IEnumerable<KeyValuePair<string, string>> parameters,
            CancellationToken cancellationToken)
        {
            // Bodyless request whose parsed response is dropped.
            await SendAsync<object, object>(method, endPoint, parameters, null, cancellationToken);
        }

        public void Send(HttpMethod method, string endPoint, IEnumerable<KeyValuePair<string, string>> parameters)
        {
            Send<object, object>(method, endPoint, parameters, null);
        }

        public async Task SendAsync(
            HttpMethod method, string endPoint, CancellationToken cancellationToken)
        {
            // Only the method and endPoint are used, and the parsed response is dropped.
            await SendAsync<object, object>(method, endPoint, null, null, cancellationToken);
        }

        public void Send(HttpMethod method, string endPoint)
        {
            // Blocks until the response has been received and parsed.
            Send<object, object>(method, endPoint, null, null);
        }

        #endregion

        #region JSON

        /// <summary>
        /// Serializes even a null payload, but then attaches no content for it; Accept:
        /// application/json is added in both cases.
        /// </summary>
        private HttpRequestMessage AddPayloadToJsonRequestMessage<T>(HttpRequestMessage requestMessage, T payload)
            where T : class
        {
            var json = JsonConvert.SerializeObject(payload, _jsonSettings);
            requestMessage.Content = payload == null ? null : new StringContent(json, Encoding.UTF8, "application/json");
            requestMessage.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            // Replacing ContentType discards the header StringContent created, including its
            // charset=utf-8 parameter, so the request states just application/json.
            if (requestMessage.Content != null)
                requestMessage.Content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            return requestMessage;
        }

        /// <summary>
        /// Reads the whole body as a string and lets Json.NET map it onto T with the shared
        /// settings.
        /// </summary>
        private async Task<T> GetPayloadFromJsonResponseMessageAsync<T>(HttpResponseMessage responseMessage)
            where T : class
        {
            var responseJsonStr = await responseMessage.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<T>(responseJsonStr, _jsonSettings);
        }

        /// <summary>
        /// Synchronous bridge used by the JSON, form and string-array send paths; it blocks until
        /// the body has been read.
        /// </summary>
        private T GetPayloadFromJsonResponseMessage<T>(HttpResponseMessage responseMessage)
            where T : class
        {
            return GetPayloadFromJsonResponseMessageAsync<T>(responseMessage).Result;
        }

        #endregion

        #region Form

        /// <summary>
        /// Form variant: no query string is appended, the pairs go into a url-encoded body, and the
        /// response is still parsed as JSON.
        /// </summary>
        public async Task<T> FormSendAsync<T>(
            HttpMethod method, string endPoint, IEnumerable<KeyValuePair<string, string>> payload, CancellationToken cancellationToken)
            where T : class
        {
            var httpResponse = await SendAsyncWithPreProcessing(() =>
            {
                HttpRequestMessage requestMessage = new(method, endPoint);
                requestMessage = AddPayloadToFormRequestMessage(requestMessage, payload);
                if (_authenticator != null) requestMessage = _authenticator.AuthenticateRequestMessage(requestMessage);
                return requestMessage;
            }, cancellationToken);

            return GetPayloadFromJsonResponseMessage<T>(httpResponse);
        }

        /// <summary>
        /// Blocks on the async version and rethrows the first inner exception of the
        /// AggregateException.
        /// </summary>
        public T FormSend<T>(
            HttpMethod method, string endPoint, IEnumerable<KeyValuePair<string, string>> payload)
            where T : class
        {
            try
            {
                return FormSendAsync<T>(method, endPoint, payload, new CancellationToken()).Result;
            }
            catch (AggregateException aggregateException)
            {
                throw aggregateException.InnerExceptions[0];
            }
        }

        public async Task FormSendAsync(
            HttpMethod method, string endPoint, IEnumerable<KeyValuePair<string, string>> payload,
            CancellationToken cancellationToken)
        {
            // Parses the response as object and discards it.
            await FormSendAsync<object>(method, endPoint, payload, cancellationToken);
        }

        public void FormSend(HttpMethod method, string endPoint, IEnumerable<KeyValuePair<string, string>> payload)
        {
            FormSend<object>(method, endPoint, payload);
        }

        /// <summary>
        /// Overloads without an HttpMethod default to POST.
        /// </summary>
        public async Task<T> FormSendAsync<T>(
            string endPoint, IEnumerable<KeyValuePair<string, string>> payload,
            CancellationToken cancellationToken)
            where T : class
        {
            return await FormSendAsync<T>(HttpMethod.Post, endPoint, payload, cancellationToken);
        }

        public T FormSend<T>(string endPoint, IEnumerable<KeyValuePair<string, string>> payload)
            where T : class
        {
            // POST with a url-encoded body, returning the parsed JSON response.
            return FormSend<T>(HttpMethod.Post, endPoint, payload);
        }

        public async Task FormSendAsync(
            string endPoint, IEnumerable<KeyValuePair<string, string>> payload,
            CancellationToken cancellationToken)
        {
            await FormSendAsync(HttpMethod.Post, endPoint, payload, cancellationToken);
        }

        public void FormSend(string endPoint, IEnumerable<KeyValuePair<string, string>> payload)
        {
            // POST with a url-encoded body, response discarded.
            FormSend(HttpMethod.Post, endPoint, payload);
        }

        #endregion

        #region JSON By Enumerable

        /// <summary>
        /// Sends a JSON array of strings as the body; unlike the JSON path it takes no query
        /// parameters and adds no Accept header.
        /// </summary>
        public async Task<T> SendJsonEnumerableAsync<T>(
            HttpMethod method, string endPoint, IEnumerable<string> payload,
            CancellationToken cancellationToken)
        where T : class
        {
            var httpResponse = await SendAsyncWithPreProcessing(() =>
            {
                HttpRequestMessage requestMessage = new (method, endPoint);
                requestMessage = AddPayloadToJsonMessage(requestMessage, payload);
                if (_authenticator != null) requestMessage = _authenticator.AuthenticateRequestMessage(requestMessage);
                return requestMessage;
            }, cancellationToken);
            return GetPayloadFromJsonResponseMessage<T>(httpResponse);
        }

        /// <summary>
        /// Blocks on the async version and rethrows the first inner exception of the
        /// AggregateException.
        /// </summary>
        public T SendJsonEnumerable<T>(
            HttpMethod method, string endPoint, IEnumerable<string> payload)
            where T : class
        {
            try
            {
                return SendJsonEnumerableAsync<T>(method, endPoint, payload, new CancellationToken()).Result;
            }
            catch (AggregateException aggregateException)
            {
                throw aggregateException.InnerExceptions[0];
            }
        }

        public void SendJsonEnumerable(HttpMethod method, string endPoint, IEnumerable<string> payload)
        {
            // The request goes out with the given method, and the parsed response is discarded.
            SendJsonEnumerable<object>(method, endPoint, payload);
        }

        /// <summary>
        /// Defaults the method to POST.
        /// </summary>
        public T SendJsonEnumerable<T>(string endPoint, IEnumerable<string> payload)
            where T : class
        {
            return SendJsonEnumerable<T>(HttpMethod.Post, endPoint, payload);
        }

        /// <summary>
        /// Serializes the strings as a JSON array, for example the items a and b become ["a","b"],
        /// and a null sequence becomes the text null.
        /// </summary>
        private HttpRequestMessage AddPayloadToJsonMessage(HttpRequestMessage requestMessage, IEnumerable<string> payload)
        {
            requestMessage.Content = new StringContent(JsonConvert.SerializeObject(payload),
            Encoding.UTF8);

            // StringContent given only an encoding defaults to text/plain, so the type is replaced
            // with application/json here.
            if (requestMessage.Content != null)
                requestMessage.Content.Headers.ContentType =
                    new MediaTypeHeaderValue("application/json");

            return requestMessage;
        }

        #endregion

        #region Form

        /// <summary>
        /// FormUrlEncodedContent escapes each key and value, for example a=1 and b="x y" give
        /// a=1&amp;b=x+y; the explicit ContentType restates the default type it already uses.
        /// </summary>
        private HttpRequestMessage AddPayloadToFormRequestMessage(HttpRequestMessage requestMessage, IEnumerable<KeyValuePair<string, string>> payload)
        {
            requestMessage.Content = new FormUrlEncodedContent (payload);
            if (requestMessage.Content != null)
                requestMessage.Content.Headers.ContentType =
                    new MediaTypeHeaderValue("application/x-www-form-urlencoded");

            return requestMessage;
        }

        #endregion

        #region Protobuf

        /// <summary>
        /// Sends protobuf as request and retrieves a protobuf(in byte[] format)
        /// </summary>
        /// <param name="httpMethod"></param>
        /// <param name="endPoint"></param>
        /// <param name="parameters"></param>
        /// <param name="payload"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task<T> ProtobufSendAsync<T, TP>(HttpMethod httpMethod, string endPoint, IEnumerable<KeyValuePair<string, string>> parameters, TP payload, CancellationToken cancellationToken)
            where T : IMessage<T>, new()
            where TP : IMessage<TP>
        {
            // Same flow as the JSON path, but the payload is written as protobuf bytes and the
            // body is read as T through the DeSerialize extension; no Accept header is set.
            var httpResponse = await SendAsyncWithPreProcessing(() =>
            {
                HttpRequestMessage requestMessage = new(httpMethod, endPoint + (parameters == null ? "" : parameters.ToQueryString()));
                requestMessage = AddPayloadToProtobufRequestMessage(requestMessage, payload);
                if (_authenticator != null) requestMessage = _authenticator.AuthenticateRequestMessage(requestMessage);

                return requestMessage;
            }, cancellationToken);

            return GetPayloadFromProtobufResponseMessage<T>(httpResponse);
        }


        /// <summary>
        /// Unlike the JSON synchronous methods this does not unwrap, so failures reach the caller
        /// as AggregateException.
        /// </summary>
        public T ProtobufSend<T, TP>(HttpMethod httpMethod, string endPoint,
            IEnumerable<KeyValuePair<string, string>> parameters, TP payload)
            where T : IMessage<T>, new()
            where TP : IMessage<TP>
        {
            return ProtobufSendAsync<T, TP>(httpMethod, endPoint, parameters, payload, new CancellationToken()).Result;
        }

        public async Task<T> ProtobufSendAsync<T, TP>(HttpMethod httpMethod, string endPoint, TP payload,
            CancellationToken cancellationToken)
            where T : IMessage<T>, new()
            where TP : IMessage<TP>
        {
            return await ProtobufSendAsync<T, TP>(httpMethod, endPoint, null, payload, cancellationToken);
        }

        public T ProtobufSend<T, TP>(HttpMethod httpMethod, string endPoint, TP payload)
            where T : IMessage<T>, new()
            where TP : IMessage<TP>
        {
            return ProtobufSend<T, TP>(httpMethod, endPoint, null, payload);
        }

        /// <summary>
        /// Bodyless protobuf request: only the query string and authentication are applied before
        /// sending.
        /// </summary>
        public async Task<T> ProtobufSendAsync<T>(HttpMethod httpMethod, string endPoint, IEnumerable<KeyValuePair<string, string>> parameters, CancellationToken cancellationToken)
            where T : IMessage<T>, new()
        {
            var httpResponse = await SendAsyncWithPreProcessing(() =>
            {
                HttpRequestMessage requestMessage = new(httpMethod, endPoint + (parameters == null ? "" : parameters.ToQueryString()));
                if (_authenticator != null) requestMessage = _authenticator.AuthenticateRequestMessage(requestMessage);

                return requestMessage;
            }, cancellationToken);

            return GetPayloadFromProtobufResponseMessage<T>(httpResponse);

        }

        /// <summary>
        /// Failures surface as AggregateException because .Result is used without unwrapping.
        /// </summary>
        public T ProtobufSend<T>(HttpMethod httpMethod, string endPoint, IEnumerable<KeyValuePair<string, string>> parameters)
            where T : IMessage<T>, new()
        {
            return ProtobufSendAsync<T>(httpMethod, endPoint, parameters, new CancellationToken()).Result;
        }

        public async Task<T> ProtobufSendAsync<T>(HttpMethod httpMethod, string endPoint, CancellationToken cancellationToken)
            where T : IMessage<T>, new()
        {
            return await ProtobufSendAsync<T>(httpMethod, endPoint, null, cancellationToken);
        }

        public T ProtobufSend<T>(HttpMethod httpMethod, string endPoint)
            where T : IMessage<T>, new()
        {
            return ProtobufSend<T>(httpMethod, endPoint, null);
        }

        /// <summary>
        /// Sends the protobuf payload and discards the response without reading its body.
        /// </summary>
        public async Task ProtobufSendAsync<TP>(HttpMethod httpMethod, string endPoint, IEnumerable<KeyValuePair<string, string>> parameters, TP payload, CancellationToken cancellationToken)
            where TP : IMessage<TP>
        {
            await SendAsyncWithPreProcessing(() =>
            {
                HttpRequestMessage requestMessage = new(httpMethod, endPoint + (parameters == null ? "" : parameters.ToQueryString()));
                requestMessage = AddPayloadToProtobufRequestMessage(requestMessage, payload);
                if (_authenticator != null) requestMessage = _authenticator.AuthenticateRequestMessage(requestMessage);

                return requestMessage;
            }, cancellationToken);
        }


        public void ProtobufSend<TP>(HttpMethod httpMethod, string endPoint,
            IEnumerable<KeyValuePair<string, string>> parameters, TP payload)
            where TP : IMessage<TP>
        {
            // Wait() also wraps failures in AggregateException.
            ProtobufSendAsync<TP>(httpMethod, endPoint, parameters, payload, new CancellationToken()).Wait();
        }

        public async Task ProtobufSendAsync<TP>(HttpMethod httpMethod, string endPoint, TP payload, CancellationToken cancellationToken)
            where TP : IMessage<TP>
        {
            await ProtobufSendAsync(httpMethod, endPoint, null, payload, cancellationToken);
        }

        public void ProtobufSend<TP>(HttpMethod httpMethod, string endPoint, TP payload)
            where TP : IMessage<TP>
        {
            ProtobufSend<TP>(httpMethod, endPoint, null, payload);
        }

        /// <summary>
        /// Neither body nor parsed response; only LastStatusCode and LastReasonPhrase reflect the
        /// outcome.
        /// </summary>
        public async Task ProtobufSendAsync(HttpMethod httpMethod, string endPoint, IEnumerable<KeyValuePair<string, string>> parameters, CancellationToken cancellationToken)
        {
            await SendAsyncWithPreProcessing(() =>
            {
                HttpRequestMessage requestMessage = new(httpMethod, endPoint + (parameters == null ? "" : parameters.ToQueryString()));
                if (_authenticator != null) requestMessage = _authenticator.AuthenticateRequestMessage(requestMessage);

                return requestMessage;
            }, cancellationToken);
        }

        public void ProtobufSend(HttpMethod httpMethod, string endPoint, IEnumerable<KeyValuePair<string, string>> parameters)
        {
            // Wait() wraps failures in AggregateException.
            ProtobufSendAsync(httpMethod, endPoint, parameters, new CancellationToken()).Wait();
        }

        public async Task ProtobufSendAsync(HttpMethod httpMethod, string endPoint, CancellationToken cancellationToken)
        {
            await ProtobufSendAsync(httpMethod, endPoint, null, cancellationToken);
        }

        public void ProtobufSend(HttpMethod httpMethod, string endPoint)
        {
            ProtobufSend(httpMethod, endPoint, null);
        }

        /// <summary>
        /// A null payload leaves Content null; otherwise the ToByteContent extension supplies the
        /// body.
        /// </summary>
        private HttpRequestMessage AddPayloadToProtobufRequestMessage<T>(HttpRequestMessage requestMessage, T payload)
            where T : IMessage<T>
        {
            requestMessage.Content = payload?.ToByteContent();
            return requestMessage;
        }

        /// <summary>
        /// Blocks on the stream read, throws when no stream is returned, and otherwise lets the
        /// DeSerialize extension build T from it.
        /// </summary>
        private T GetPayloadFromProtobufResponseMessage<T>(HttpResponseMessage responseMessage)
            where T : IMessage<T>, new()
        {
            var responseStream = responseMessage.Content.ReadAsStreamAsync().Result;

            if (responseStream == null) throw new Exception("Server returned empty response");

            return responseStream.DeSerialize<T>();
        }

        #endregion

        /// <summary>
        /// Sends once, and on 429 it waits and resends with a newly built request. An attempt
        /// counts only when the stored retry window has already passed, which also sets a new
        /// window. After three counted attempts the last 429 response is returned as it is.
        /// </summary>
        private async Task<HttpResponseMessage> SendAsyncWithPreProcessing(Func<HttpRequestMessage> requestMessageFunc, CancellationToken cancellationToken)
        {
            var attemptsLeft = 3;
            HttpResponseMessage httpResponse = null;
            do
            {
                httpResponse = await SendAsync(requestMessageFunc(), cancellationToken);
                    
                // Only 429 Too Many Requests triggers the wait logic; every other status, errors
                // included, returns after the first send.
                if (LastStatusCode == (HttpStatusCode)429)
                {
                    // The window is recomputed only after it has passed, so 429s arriving inside
                    // it neither move it nor use up an attempt.
                    if (LastRetryAfter < DateTime.Now)
                    {
                        // A missing header gives an empty list, which the next step treats as
                        // zero.
                        var lastRetryAfterHeaders = httpResponse.Headers.TryGetValues("X-DORBEDEX-RateLimit-Reset-Millis", out var resetValues)
                            ? resetValues.ToList()
                            : new List<string>();
                        // Example: a header of 2000 gives 2000 + 500 = 2500 ms, so LastRetryAfter
                        // becomes now plus 2.5 s and about the next two 1 s retries fall inside
                        // that window uncounted; no header gives 500 ms. int.Parse throws on a
                        // non-numeric value.
                        TimeSpan timeSpan = TimeSpan.FromMilliseconds((lastRetryAfterHeaders.Count > 0 ? int.Parse(lastRetryAfterHeaders[0]) : 0) + 500);
                        LastRetryAfter = DateTime.Now + timeSpan;
                        attemptsLeft--;
                    }

                    // Thread.Sleep holds the calling thread for the full second even inside this
                    // async method.
                    Thread.Sleep(1000);
                }
            } while (LastStatusCode == (HttpStatusCode)429 && attemptsLeft > 0);

            return httpResponse;
        }

        /// <summary>
        /// Sends one message and records its status and reason phrase. HttpRequestException is
        /// wrapped in a plain Exception with a prefixed message; cancellation and other exceptions
        /// pass through unchanged.
        /// </summary>
        private async Task<HttpResponseMessage> SendAsync(HttpRequestMessage requestMessage, CancellationToken cancellationToken)
        {
            HttpResponseMessage httpResponse = null;
            try
            {
                // Each attempt builds a new message, so adding the header here never duplicates
                // it.
                requestMessage.Headers.Add("DORBEDEX-Content-Type", ApiSettings.C9ContentType);
                httpResponse = await HttpClient.SendAsync(requestMessage, cancellationToken);
                LastStatusCode = httpResponse.StatusCode;
                LastReasonPhrase = httpResponse.ReasonPhrase;
            }
            catch (HttpRequestException httpRequestException)
            {
                throw new Exception("There was a problem with the request to the Back End: " + httpRequestException.Message, httpRequestException);
            }

            return httpResponse;
        }

        /// <summary>
        /// Builds a one-line summary such as "HttpStatusCode: NotFound, TransactionId: abc,
        /// Instance: x", adding the transaction-id and service-instance parts only when those
        /// headers are present.
        /// </summary>
        private string GetExceptionInfoFromHttpResponse(HttpResponseMessage httpResponse)
        {
            StringBuilder stringBuilder = new();
            stringBuilder.Append("HttpStatusCode: ").Append(httpResponse.StatusCode);

            if (httpResponse.Headers.TryGetValues("X-DORBEDEX-TRANSACTION_ID", out var headerValues)) stringBuilder.Append(", ").Append("TransactionId: ").Append(headerValues.FirstOrDefault());
            if (httpResponse.Headers.TryGetValues("X-DORBEDEX-SERVICE-INSTANCE", out var instanceHeaderValues)) stringBuilder.Append(", ").Append("Instance: ").Append(instanceHeaderValues.FirstOrDefault());
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Helpers for derived clients to build query parameter lists; Parameters copies its params
        /// array into a new list.
        /// </summary>
        protected KeyValuePair<string, string> Parameter(string key, string value) => new(key, value);
        protected List<KeyValuePair<string, string>> Parameters(params KeyValuePair<string, string>[] parameters) => parameters.ToList();

    }
}
