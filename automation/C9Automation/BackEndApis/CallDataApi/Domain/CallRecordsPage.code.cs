/*
 * Wraps one page of call-record results together with its paging data. CallRecordsPageV1 and
 * CallRecordsPageV11 fix the near-end and far-end view versions, and the client's v1.1 and v2
 * searches both deserialize into CallRecordsPageV11.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace C9Automation.BackEndApis.CallDataApi.Domain
{
    public class CallRecordsPage<TN, TF> where TN : NearEndView where TF : FarEndView
    {
        [JsonProperty]
        public string Version { get; set; }

        [JsonProperty]
        public int? RecordsReturned { get; set; }

        [JsonProperty]
        public string RequestedBeginDate { get; set; }

        [JsonProperty]
        public string RequestedEndDate { get; set; }

        [JsonProperty]
        public string NextPageToken { get; set; }

        /// <summary>
        /// SearchCallRecordsAnyRegion treats a null list and an empty list alike, as a region with
        /// no records.
        /// </summary>
        [JsonProperty]
        public List<ApiCallRecordView<TN, TF>> CallRecords { get; set; }
    }

    public class CallRecordsPageV1 : CallRecordsPage<NearEndViewV1, FarEndViewV1>
    {
    }

    public class CallRecordsPageV11 : CallRecordsPage<NearEndViewV11, FarEndViewV11>
    {
    }
}
