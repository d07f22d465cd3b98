/*
 * Holds one parsed activity record line: timestamp, type, source and note fields, plus a validator
 * bound to the record.
 */
using System;

namespace C9Automation.Models.ActivityRecord
{
    public class ActivityRecord : IActivityRecord
    {
        public ActivityRecord()
        {
            // The validator gets this record to read from; Note starts non-null so the parser can
            // assign its fields directly.
            Validate = new ActivityRecordValidate(this);
        }       

        public DateTime CreationDate { get; set; }
        public ActivityRecordType Type { get; set; }
        public string Source { get; set; }
        public Note Note { get; set; } = new Note();

        public IActivityRecordValidate Validate { get; }
    }
}
