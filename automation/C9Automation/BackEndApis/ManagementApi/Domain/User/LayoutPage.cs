/*
 * One page of a Layout, identified by a nullable number and a label, holding the PageButton
 * entries placed on it.
 */
using System.Collections.Generic;

using Newtonsoft.Json;

namespace C9Automation.BackEndApis.ManagementApi.Domain.User
{
    public class LayoutPage
    {
        [JsonProperty("pageNumber")]
        public int? PageNumber { get; set; }

        [JsonProperty("pageLabel")]
        public string PageLabel { get; set; }

        [JsonProperty("buttons")]
        public List<PageButton> Buttons { get; set; }
    }
}
