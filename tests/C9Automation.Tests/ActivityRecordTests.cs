/*
 * Checks how ArMonitor picks a base activity record and gathers the other records of the same
 * call, and how ActivityRecordValidate chains its checks. Record builds every record on one fixed
 * date with only the minute changing, so the minute alone sets their order. The UcId in each note
 * marks which call a record belongs to.
 */
using System;
using System.Collections.Generic;
using C9Automation.Models.ActivityRecord;
using C9Automation.Services.ActivityRecordMonitor;
using Xunit;

namespace C9AutomationTests
{
    /// <summary>
    /// The activity records that a call leaves, as a test picks and checks them.
    /// </summary>
    public class ActivityRecordTests
    {
        private static ActivityRecord Record(int minute, string ucId, string cr) =>
            new ActivityRecord { CreationDate = new DateTime(2026, 12, 13, 9, minute, 0), Note = new Note { UcId = ucId, Cr = cr } };

        [Fact]
        public void The_newest_record_is_the_base_and_the_other_records_of_its_call_follow_in_order()
        {
            // The list is given out of order, yet newest (minute 4) is the base. The other u1
            // records, first and later, come back ordered by minute, 1 then 3. The u2 record and
            // the base itself are left out.
            ActivityRecord first = Record(1, "u1", "a"), other = Record(2, "u2", "b"), later = Record(3, "u1", "c"), newest = Record(4, "u1", "d");
            var monitor = new ArMonitor { ActivityRecords = new List<IActivityRecord> { later, other, newest, first } };

            Assert.Same(newest, monitor.GetBaseTestRecord());
            Assert.Equal(new IActivityRecord[] { first, later }, monitor.FindActivityRecordsFromBaseRecord());
            Assert.Same(other, monitor.GetBaseTestRecord(r => r.Note.UcId == "u2"));
            // A pick that matches nothing returns null, and BaseRecord still holds the earlier
            // pick, other.
            Assert.Null(monitor.GetBaseTestRecord(r => r.Note.UcId == "none"));
            Assert.Same(other, monitor.BaseRecord);
        }

        [Fact]
        public void Records_are_not_gathered_before_a_base_is_picked()
        {
            // With no base picked, gathering throws NullReferenceException rather than returning
            // an empty list.
            Assert.Throws<NullReferenceException>(() => new ArMonitor().FindActivityRecordsFromBaseRecord());
        }

        [Fact]
        public void A_check_fails_while_a_value_differs_and_the_test_clears_it()
        {
            var validate = new ActivityRecordValidate(Record(1, "u1", "a"));

            Assert.True(validate.CompareCr("a").Test());
            // One failed comparison keeps the chain failing even though a later CompareCr matches.
            // The following Test on validate passes again, so Test clears the failure.
            Assert.False(validate.CompareCr("b").CompareCr("a").Test());
            Assert.True(validate.Test());
        }
    }
}
