/*
 * Holds the far-end details of a call record. Each version subclass declares its own
 * FarEndActiveUsers list, typed to its matching user-view version.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace C9Automation.BackEndApis.CallDataApi.Domain
{
    public class FarEndView
    {
        [JsonProperty]
        public string FarEndFirmName { get; set; }

        [JsonProperty]
        public string FarEndLei { get; set; }

        [JsonProperty]
        public long? FarEndGroupId { get; set; }

        [JsonProperty]
        public string FarEndGroupName { get; set; }

        /// <summary>
        /// This list is typed FarEndUserViewV1 even inside FarEndViewV11, so passive users expose
        /// no ConnectedNumbers. Active users can only be reached through a subclass reference.
        /// </summary>
        [JsonProperty]
        public List<FarEndUserViewV1> FarEndPassiveUsers { get; set; }
    }

    public class FarEndViewV1 : FarEndView
    {
        [JsonProperty]
        public List<FarEndUserViewV1> FarEndActiveUsers { get; set; }
    }

    /// <summary>
    /// Its active users are typed FarEndUserViewV11, so their ConnectedNumbers are read here.
    /// </summary>
    public class FarEndViewV11 : FarEndView
    {
        [JsonProperty]
        public List<FarEndUserViewV11> FarEndActiveUsers { get; set; }
    }
}
