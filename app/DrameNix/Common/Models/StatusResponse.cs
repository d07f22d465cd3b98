/*
 * Status envelope for service replies, with generic variants that carry either a data list or
 * results and resources lists.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DrameNix.Common.Models
{
    public class StatusResponse
    {
        private bool? _isSuccessStatusCode;
        public bool IsSuccessStatusCode
        {
            // Computed on the first read as whether Status lies within 200..299 (204 gives true)
            // and then cached. A later change to Status does not alter it unless the setter is
            // used.
            get { return _isSuccessStatusCode ?? ( _isSuccessStatusCode = (Status >= 200 && Status <= 299 )).Value; }
            set { _isSuccessStatusCode = value; }
        }

        public int Status { get; set; }

        public string StatusMsg { get; set; }
    }

    public class StatusResponse<T> : StatusResponse
    {
        public int Version { get; set; }
        public IEnumerable<T> Data { get; set; }
    }

    public class D3StatusResponse<T> : StatusResponse
    {
        [JsonProperty("results")]
        public List<T> Results { get; set; }

        [JsonProperty("resources")]
        public List<T> Resources { get; set; }
    }
}
