/*
 * Maps each of the five EventLogEntryType values to its name as text, and any other numeric value
 * to "Unknown". LogUploadService uses it to label exported event log entries.
 */
using System.Diagnostics;

namespace DrameNix.Common.Components.LogUpload
{
    public static class EventLogEntryTypeExtensions
    {
        public static string ToStringExt(this EventLogEntryType eventLogEntryType)
        {
            switch (eventLogEntryType)
            {
                case EventLogEntryType.Error:
                    return "Error";
                case EventLogEntryType.Warning:
                    return "Warning";
                case EventLogEntryType.Information:
                    return "Information";
                case EventLogEntryType.SuccessAudit:
                    return "SuccessAudit";
                case EventLogEntryType.FailureAudit:
                    return "FailureAudit";
                default:
                    return "Unknown";
            }
        }
    }
}
