/*
 * Holds one user's parsed activity records and lets tests pick a base record, then find other
 * records sharing its UcId. The polling service replaces ActivityRecords and updates
 * LastKnownFileSize and ResetArs, while the query methods only read.
 */
using C9Automation.Models.ActivityRecord;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace C9Automation.Services.ActivityRecordMonitor
{
    public class ArMonitor : IArMonitor
    {
        public string Username { get; set; }
        /// <summary>
        /// Must match the service's log suffix, because the polling loop builds the file path from
        /// this name.
        /// </summary>
        public string FileName => Username + ".activityrecords.log";
        public List<IActivityRecord> ActivityRecords { get; set; } = new List<IActivityRecord>();

        public long LastKnownFileSize { get; set; }
        public bool ResetArs { get; set; }
        public IActivityRecord BaseRecord { get; set; }

        public void SetResetArs()
        {
            ResetArs = true;
        }

        public IActivityRecord GetBaseTestRecord()
        {
            return GetBaseTestRecord(null);
        }

        public IActivityRecord GetBaseTestRecord(Func<IActivityRecord, bool> predicate)
        {
            // Yields the rest of the time slice to other threads, such as the polling loop.
            Thread.Sleep(0);
            // Newest first by CreationDate, so the latest match becomes the base; a miss returns
            // null and keeps any earlier base.
            var record = ActivityRecords.OrderByDescending(s => s.CreationDate).FirstOrDefault(predicate ?? (s => true));
            if (record != null)
                BaseRecord = record;

            return record;
        }

        public List<IActivityRecord> FindActivityRecordsFromBaseRecord()
        {
            if (BaseRecord == null)
                throw new System.NullReferenceException("UcIdBase and TsBase need set before we can gather associated records");

            // Oldest first, excluding the base object itself and matching on UcId by string
            // equality, so a null UcId matches a base whose UcId is also null.
            return ActivityRecords.OrderBy(s => s.CreationDate)
                .Where(s => s != BaseRecord && s.Note.UcId == BaseRecord.Note.UcId)
                .ToList();
        }

        public IActivityRecord GetLatestRecordFromBaseRecord()
        {
            if (BaseRecord == null)
                throw new System.NullReferenceException("UcIdBase and TsBase need set before we can gather associated records");

            // Waits one second, about ten polling passes, so that lines written just before the
            // call can be parsed first.
            Thread.Sleep(1000);
            return ActivityRecords.OrderByDescending(s => s.CreationDate)
                .FirstOrDefault(s => s != BaseRecord && s.Note.UcId == BaseRecord.Note.UcId);
        }

    }
}
