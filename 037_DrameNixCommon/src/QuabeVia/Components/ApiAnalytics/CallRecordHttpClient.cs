/*
 * Uploads a call record and its recording file to the local recording server as one multipart
 * POST. Both public overloads reduce their input to JSON, a lowercased type name, a file name and
 * bytes. They pass these to the private overload, which builds the endpoint from cached user
 * preferences and sends the request under a retry policy.
 */
using C9Logging.Contracts;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Models;
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace QuabeVia.Components.ApiAnalytics
{
    public class CallRecordHttpClient : ICallRecordHttpClient
    {
        private readonly HttpClient _httpClient;
        private readonly ILogService _logService;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;

        public CallRecordHttpClient(ILogService logService, IUserPreferenceCacheService userPreferenceCacheService)
        {
            _logService = logService;
            // One client with a 60-second timeout is kept for the life of this instance and reused
            // by every upload.
            _httpClient = new CertificateHandlingHttpClient()
            {
                Timeout = TimeSpan.FromSeconds(60)
            };
            _userPreferenceCacheService = userPreferenceCacheService;
        }

        public async Task<HttpResponseMessage> PostAsync(CallRecordUploadRetry cr, bool retry = true)
        {
            return await PostAsync(cr.CallRecord, cr.CrType.ToLower(), cr.FileName, cr.FileBytes, retry);
        }

        public async Task<HttpResponseMessage> PostAsync<T>(T callRecord, byte[] fileBytes) where T : CallRecordBase
        {
            return await PostAsync(callRecord.ToJson(), callRecord.CallRecordType.ToString().ToLower(), callRecord.RecordingFile.FileName, fileBytes);
        }

        private async Task<HttpResponseMessage> PostAsync(string json, string crType, string fileName, byte[] fileBytes, bool retry = true)
        {
            var uri = _userPreferenceCacheService.CallAnalytics.LocalRecordingUri;

            var originalRetryCount = 1;

            try
            {
                // Trims the slash between the base URI and the type, then pluralizes the type:
                // base "x/" with type "Ringdown" gives "x/ringdowns".
                var requestUri = $"{uri.TrimEnd('/')}/{crType.ToLower().TrimStart('/')}s";

                var response = await PollyRetry.CallRecordUploadPolicy(requestUri, retry, originalRetryCount)
                    .ExecuteAsync(
                    async () =>
                    {
                        // The request is rebuilt on each policy attempt because an
                        // HttpRequestMessage cannot be sent twice. Both the JSON and the file name
                        // swap ".mp4" for ".m4a".
                        var request = new HttpRequestMessage(HttpMethod.Post, new Uri(requestUri))
                        {
                            Content = new MultipartFormDataContent
                            {
                                {new StringContent(json.Replace(".mp4", ".m4a"), Encoding.UTF8, "application/json"), "\"" + "callRecord" + "\""},
                                { new ByteArrayContent(fileBytes), "\"" + "callRecordFile" + "\"", fileName.Replace(".mp4", ".m4a") }
                            }
                        };

                        return await _httpClient.SendAsync(request);
                    }
                );

                return response;
            }
            catch (Exception ex)
            {
                _logService.Error(ex, $"Error posting recording to local collection server uri={uri}");
            }
            // Exceptions from building or sending are logged and become a 503 response, so callers
            // branch on the status code instead of catching.
            return new HttpResponseMessage(HttpStatusCode.ServiceUnavailable);
        }
    }
}
