/*
 * Generic wrapper for a directory reply whose items may sit under the JSON key results or
 * resources. Each key maps to its own list, and a key absent from the JSON leaves that list null.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace DrameNix.Common.Models
{
    public class DirectoryGetResponse<T>
    {
        [JsonProperty("results")]
        public List<T> Results { get; set; }
        [JsonProperty("resources")]
        public List<T> Resources { get; set; }
    }
}
