/*
 * Read-only activity record with call ids, type, notes, recording file and storage, and timestamp;
 * two methods report whether it is a stop record and its upload source.
 */
using System;

using DrameNix.Common.Models;

namespace DrameNix.Common.Components.ActivityRecord
{
    public interface IActivityRecord
    {
        RecordingStorage RecordingStorage { get; }
        string C9RefNum { get; }
        string UcId { get; }
        string Ts { get; }
        int Id { get; }
        string ArType { get; }
        string Notes { get; }
        string RecordingFile { get; }
        DateTime TimeStamp { get; }
        bool IsStopAr();
        UploadSource GetUploadSource();
    }
}
