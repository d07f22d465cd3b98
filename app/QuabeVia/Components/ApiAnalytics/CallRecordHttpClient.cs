/*
 * Uploads a call record and its recording bytes as a multipart POST to a local collection server.
 * The two public overloads reduce either a retry record or a typed call record to JSON, a
 * lowercase type name, a file name and bytes. They then hand these to one private method. That
 * method builds the target URI from the cached call-analytics preference, sends through a retry
 * policy, and reports any exception as a 503 response.
 */
using DrameNix.Common.Components.RestCall;
using C9Logging.Contracts;

namespace QuabeVia.Components.ApiAnalytics
{
    using System;
    using System.Net;
    using System.Net.Http;
    using System.Security.Cryptography.X509Certificates;
    using System.Text;
    using System.Threading.Tasks;

    using DrameNix.Common.Components.UserPreferences;
    using DrameNix.Common.Models;
    using DrameNix.Contracts;

    public class CallRecordHttpClient : ICallRecordHttpClient
    {
        #region Fields

        /// <summary>
        /// One client is reused for every upload from this instance, and its 60-second timeout
        /// bounds each send attempt.
        /// </summary>
        private readonly HttpClient _httpClient;

        private readonly ILogService _logService;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        #endregion

        #region Constructors and Destructors

        public CallRecordHttpClient(ILogService logService, IUserPreferenceCacheService userPreferenceCacheService)
        {
            _logService = logService;
            // This sets the TLS protocol for the whole process, not just this client.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            _httpClient = new CertificateHandlingHttpClient()
                          {
                              Timeout = TimeSpan.FromSeconds(60)
                          };

            _userPreferenceCacheService = userPreferenceCacheService;
        }

        #endregion

        #region Methods

        /// <summary>
        /// The type string is lowercased here and again when the URI is built, and the caller's
        /// retry flag is passed through unchanged.
        /// </summary>
        public async Task<HttpResponseMessage> PostAsync(CallRecordUploadRetry cr, bool retry = true)
            => await this.PostAsync(cr.CallRecord, cr.CrType.ToLower(), cr.FileName, cr.FileBytes, retry);

        /// <summary>
        /// This overload never passes a retry flag, so it always uses the default of true, and the
        /// file name comes from the record's recording file rather than the bytes.
        /// </summary>
        public async Task<HttpResponseMessage> PostAsync<T>(T callRecord, byte[] fileBytes) where T : CallRecordBase
            => await this.PostAsync(
                   callRecord.ToJson(),
                   callRecord.CallRecordType.ToString().ToLower(),
                   callRecord.RecordingFile.FileName,
                   fileBytes);

        /// <summary>
        /// Every ".mp4" occurrence in both the JSON text and the file name is sent as ".m4a", so
        /// the JSON reference and the uploaded file name stay matched.
        /// </summary>
        private async Task<HttpResponseMessage> PostAsync(string json, string crType, string fileName, byte[] fileBytes, bool retry = true)
        {
            // This is read outside the try block, so an exception here reaches the caller instead
            // of becoming a 503.
            var uri = _userPreferenceCacheService.CallAnalytics.LocalRecordingUri;
            try
            {
                var requestUri  = $"{uri.TrimEnd('/')}/{crType.ToLower().TrimStart('/')}s";
                // The upload policy gets one retry. The retry flag decides whether it is used at
                // all.
                var retryAmount = 1;

                // The lambda runs once for each attempt the policy allows.
                return await PollyRetry.CallRecordUploadPolicy(requestUri, retry, retryAmount).ExecuteAsync(
                           async () =>
                           {
                               // A new request message is built on each attempt, because an
                               // HttpRequestMessage cannot be sent twice.
                               var message = new HttpRequestMessage(HttpMethod.Post, new Uri(requestUri))
                                             {
                                                 Content = new MultipartFormDataContent
                                                           {
                                                               {
                                                                   new StringContent(
                                                                       json.Replace(".mp4", ".m4a"),
                                                                       Encoding.UTF8,
                                                                       "application/json"),
                                                                   "\"callRecord\""
                                                               },
                                                               {
                                                                   new ByteArrayContent(fileBytes),
                                                                   "\"callRecordFile\"",
                                                                   fileName.Replace(".mp4", ".m4a")
                                                               }
                                                           }
                                             };

                               // No cancellation token is supplied, so only the client timeout
                               // limits an attempt.
                               return await _httpClient.SendAsync(message, System.Threading.CancellationToken.None);
                           });

            }
            catch (Exception e)
            {
                // Errors are logged and swallowed, and the caller sees a 503 response instead of
                // an exception.
                _logService.Error(e, $"Error posting recording to local collection server uri={uri}");
            }

            // This line is reached only after the catch block ran, since a completed send returns
            // from inside the try.
            return new HttpResponseMessage(HttpStatusCode.ServiceUnavailable);
        }

        #endregion
    }
}
