/*
 * Maps a portal JSON reply with status, message, total rows and a data object. Every property is
 * nullable, so fields missing from the JSON stay null rather than zero.
 */
using Newtonsoft.Json;

namespace C9Automation.BackEndApis.PortalApi
{
    public class SavePreferenceResult
    {
        [JsonProperty("status")]
        public int? Status { get; set; }

        [JsonProperty("statusMsg")]
        public string? StatusMsg { get; set; }

        [JsonProperty("data")]
        public ResultData? Data { get; set; }

        [JsonProperty("totalRows")]
        public int? TotalRows { get; set; }

        /// <summary>
        /// ResultData has no JsonProperty attributes, so Json.NET binds its properties by name
        /// without regard to case, for example rowCount.
        /// </summary>
        public class ResultData
        {
            public int? RowCount { get; set; }

            public int? LastInsertId { get; set; }
        }
    }
}
