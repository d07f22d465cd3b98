/*
 * Holds a portal JSON reply with a status, a message and typed data. GetData returns the data only
 * when the status is 200 and the data is non-null, and otherwise throws.
 */
using System;
using Newtonsoft.Json;

namespace C9Automation.BackEndApis.PortalApi.Domain
{
    public class PortalResult<T>
    {
        [JsonProperty("status")]
        public int Status { get; set; }

        [JsonProperty("statusMsg")]
        public string StatusMsg { get; set; }

        [JsonProperty("data")]
        public T Data { get; set; }

        public T GetData()
        {
            if (Status != 200) throw new Exception($"Status: {Status}, {StatusMsg}");

            if (Data == null)
                throw new Exception("The portal result data is null");
            return Data;
        }
    }
}
