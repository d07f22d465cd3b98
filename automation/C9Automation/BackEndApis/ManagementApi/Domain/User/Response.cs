/*
 * Generic envelope with a status code, a status message and a payload whose type is chosen by T;
 * an absent data key leaves default(T).
 */
using Newtonsoft.Json;

namespace C9Automation.BackEndApis.ManagementApi.Domain.User
{
    public class Response<T>
    {
        [JsonProperty("status")]
        public int? Status { get; set; }

        [JsonProperty("statusMsg")]
        public string StatusMsg { get; set; }

        [JsonProperty("data")]
        public T Data { get; set; }

    }
}
