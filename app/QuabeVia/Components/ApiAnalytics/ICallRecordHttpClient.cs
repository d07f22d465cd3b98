/*
 * Contract for posting call records over HTTP. It either sends a typed record together with file
 * bytes or resends a retry entry, with retrying on by default, and returns the raw response.
 */
using DrameNix.Common.Models;
using System.Net.Http;
using System.Threading.Tasks;

namespace QuabeVia.Components.ApiAnalytics
{
    public interface ICallRecordHttpClient
    {
        Task<HttpResponseMessage> PostAsync<T>(
            T callRecord,
            byte[] fileBytes)
            where T : CallRecordBase;

        Task<HttpResponseMessage> PostAsync(
            CallRecordUploadRetry cr,
            bool retry = true);
    }
}
