/*
 * Plain data holder for the note inside an activity record; ActivityRecordValidate compares each
 * of these properties against expected values.
 */
using System;
using System.Collections.Generic;
using C9Automation.Services.ActivityRecordMonitor;

namespace C9Automation.Models.ActivityRecord
{
    public class Note
    {
        public string Cr { get; set; }
        public string CrEvent { get; set; }
        public string CrActive { get; set; }
        public bool ROpt { get; set; }
        public string Ver { get; set; }
        public TimeSpan UtcOffset { get; set; }
        public string Ts { get; set; }
        public int TsNow { get; set; }
        public int IFace { get; set; }
        /// <summary>
        /// ActivityRecordValidate's user checks enumerate this list, so it must be set before they
        /// run.
        /// </summary>
        public List<ArUser> Users { get; set; }
        public string File { get; set; }
        public string ConnectedNumber { get; set; }
        public string FarEndConnectedName { get; set; }
        public string MyNumber { get; set; }
        public string ExtLine { get; set; }
        public string UsId { get; set; }
        public string UcId { get; set; }
        public int VcId { get; set; }
        public int VcInst { get; set; }
        public string ButtonLabel { get; set; }
        public string C9RefNum { get; set; }
        /// <summary>
        /// Compared by CompareFailedAudioDevice; an unset bool is false.
        /// </summary>
        public bool FailedAudioDevice { get; set; }
    }
}
