/*
 * Holds one activity record and derives its call-recording fields from the notes text. Setting
 * Notes parses it with CallRecordHelper.ParseArNote into key/value pairs that fill Cr, CrEvent,
 * Recorded and RecordingFile, with missing keys giving empty strings or false. IsStopAr and
 * GetUploadSource then combine these derived values with ArType, RecordingStorage and C9RefNum.
 */
using System;

using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Models;
using DrameNix.Contracts.ActivityRecord;

namespace DrameNix.Common.Components.ActivityRecord
{
    public class ActivityRecord : IActivityRecord
    {
        private string _notes;

        public int Id { get; set; }

        public string ArType { get; set; }

        public DateTime TimeStamp { get; set; }

        public string Notes
        {
            get { return _notes; }
            set
            {
                _notes = value;
                // Reparsing on every set keeps the derived properties in step with the latest
                // notes; their setters are private, so this is the only path that changes them.
                ParseNotes();
            }
        }

        private void ParseNotes()
        {
            var notes = CallRecordHelper.ParseArNote(Notes);
            Cr = notes.TryGetValue("cr", out var cr) ? cr : string.Empty;
            CrEvent = notes.TryGetValue("crevent", out var crEvent) ? crEvent : string.Empty;
            // Only the exact value "1" counts as recorded, so "true" or a missing key gives false.
            Recorded = notes.TryGetValue("rOpt", out var rOpt) && rOpt == "1";
            RecordingFile = notes.TryGetValue("file", out var file) ? file : string.Empty;
        }

        public RecordingStorage RecordingStorage { get; set; }

        public string C9RefNum { get; set; }

        public string UcId { get; set; }

        public string Ts { get; set; }

        public string Cr { get; private set; }

        public string CrEvent { get; private set; }

        public bool Recorded { get; private set; }

        public string RecordingFile { get; private set; }

        public bool IsStopAr()
        {
            // Speaker and hoot records stop on CrEvent "0"; "crDt" stops on Cr "stop" or any of
            // three on-hold events; every other type stops only on Cr "stop".
            switch (ArType)
            {
                case "crSPK":
                case "crHOOT":
                    return CrEvent == "0";
                case "crDt":
                    return string.Equals(Cr, "stop") || string.Equals(CrEvent, "onHold") || string.Equals(CrEvent, "onHoldXfer") || string.Equals(CrEvent, "onHoldConf");
                default:
                    return Cr == "stop";
            }
        }

        public UploadSource GetUploadSource()
        {
            // Without a recorded file in C9Dir or CustomDir the call record itself is uploaded;
            // with one, a C9RefNum picks Recording and its absence picks ForceRecording.
            bool isUploadFromC9Dir = this.Recorded && !string.IsNullOrEmpty(this.RecordingFile) && (this.RecordingStorage == RecordingStorage.C9Dir || this.RecordingStorage == RecordingStorage.CustomDir);
            if (!isUploadFromC9Dir)
                return UploadSource.CallRecord;

            if (!string.IsNullOrEmpty(this.C9RefNum))
                return UploadSource.Recording;

            return UploadSource.ForceRecording;
        }
    }
}
