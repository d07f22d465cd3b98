/*
 * Holds the search criteria sent to the call data API. The dates are kept as DateTime and reach
 * the JSON only through private formatted-string properties, while the paging, user and sort
 * fields map directly.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace C9Automation.BackEndApis.CallDataApi.Domain
{
    public class CallRecordsRequest
    {
        /// <summary>
        /// Formats with the current culture, so ':' becomes that culture's time separator. No time
        /// zone is written, and an unset date formats as DateTime.MinValue.
        /// </summary>
        [JsonProperty("beginDate")]
        string BeginDate_ {
            get {
                return _startDate.ToString("yyyy-MM-dd HH:mm:ss");
            }
        }

        [JsonProperty("endDate")]
        string EndDate_ {
            get {
                return _endDate.ToString("yyyy-MM-dd HH:mm:ss");
            }
        }
        private DateTime _startDate;
        private DateTime _endDate;
        
        public DateTime BeginDate { 
            get { return _startDate; } 
            set { _startDate = value; }
        }
        
        public DateTime EndDate { 
            get { return _endDate; } 
            set { _endDate = value; }
        }

        [JsonProperty("pageSize")]
        public int? PageSize { get; set; }

        [JsonProperty("nextPageToken")]
        public string NextPageToken { get; set; }

        [JsonProperty("userNames")]
        public List<string> UserNames { get; set; }

        [JsonProperty("sortColumn")]
        public string SortColumn { get; set; }

    }
}
