/*
 * Builds a search request holding two sets of filter and sort inputs. One is a PortalFilter list
 * with a field-to-SortOrder map; the other is loose filter dictionaries with sort and direction
 * strings. Paging values and a field list complete the request.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace C9Automation.BackEndApis.Domain.Dto.Search
{
    public class PortalSearchParameters
    {
        [JsonProperty("filtering")]
        public List<PortalFilter> Filtering { get; set; }

        [JsonProperty("sorting")]
        public Dictionary<string, SortOrder> Sorting { get; set; }

        /// <summary>
        /// Plain ints, so they are always sent and are 0 when not set.
        /// </summary>
        [JsonProperty("pageNumber")]
        public int PageNumber { get; set; }

        [JsonProperty("pageSize")]
        public int PageSize { get; set; }

        [JsonProperty("fields")]
        public List<string> Fields { get; set; }

        /// <summary>
        /// The values are typed object, so Json.NET writes each one by its runtime type.
        /// </summary>
        [JsonProperty("filters")]
        public Dictionary<string, object> Filters { get; set; }

        [JsonProperty("notFilters")]
        public Dictionary<string, object> NotFilters { get; set; }

        [JsonProperty("sort")]
        public string Sort { get; set; }

        [JsonProperty("direction")]
        public string Direction { get; set; }

        [JsonProperty("scrollId")]
        public string ScrollId { get; set; }
    }

}
