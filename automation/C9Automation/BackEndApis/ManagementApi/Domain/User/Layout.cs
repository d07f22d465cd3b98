/*
 * A user's page layout: version, user name, last update time, the list of pages, and a favorite
 * page held separately as another LayoutPage.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;

namespace C9Automation.BackEndApis.ManagementApi.Domain.User
{
    public class Layout
    {
        [JsonProperty("version")]
        public string Version { get; set; }

        [JsonProperty("userName")]
        public string Username { get; set; }

        [JsonProperty("lastUpdate")]
        public DateTime? LastUpdate { get; set; }

        [JsonProperty("pages")]
        public List<LayoutPage> Pages { get; set; }

        [JsonProperty("favoritePage")]
        public LayoutPage FavoritePage { get; set; }
    }

}
