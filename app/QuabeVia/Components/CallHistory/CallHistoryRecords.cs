/*
 * Plain data holders for call history: a set tied to a user id that holds a list of entries, each
 * made of string fields plus a timestamp.
 */
using System.Collections.Generic;
using System;

namespace QuabeVia.Components.CallHistory
{
    public class CallHistoryRecords
    {
        public String UserId { get; set; }
        public List<CallHistoryRecord> DetailRecords { get; set; }

        public CallHistoryRecords()
        {
            // The list starts empty, so callers can add entries without a null check.
            DetailRecords = new List<CallHistoryRecord>();
        }
    }

    public class CallHistoryRecord
    {
        public string Type { get; set; }
        public string Button { get; set; }
        public string CurrentSubscribers { get; set; }
        public string Callers { get; set; }
        public DateTime Time { get; set; }
        public string Duration { get; set; }
    }
}
