/*
 * Decides from a log file's name whether the timestamp embedded after the name's first underscore,
 * in yyyyMMdd_HHmmss form, is older than a threshold measured against the local current time. Both
 * checks parse the same fixed-width segment of the name.
 */
using System;
using System.IO;
using Microsoft.Win32;

namespace DrameNix.Common.Components.MediaLogUpload;

public static class ClientLogHelper
{
    public static string LogPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
        @"Dalmemex_Technologies\QuabeVia\log");

    public static bool IsClientLogOlderThan24Hr(string filepath)
    {
        var logName = Path.GetFileName(filepath);
        // IndexOf returns -1 when the name has no underscore, so start becomes 0 and parsing
        // begins at the name's first character. Fewer than 15 characters after start make
        // Substring throw, and a segment that does not match the format makes ParseExact throw.
        var start = logName.IndexOf('_') + 1;
        var length = 15;
        var dateTimeString = logName.Substring(start, length);
        var dateTime =  DateTime.ParseExact(dateTimeString, "yyyyMMdd_HHmmss", null);

        // The 24-hour check is strict, so exactly 24 hours is not older, while the 7-day check
        // also counts exactly 7 days.
        if ((DateTime.Now - dateTime).TotalHours > 24)
        {
            return true;
        }

        return false;
    }
    public static bool IsClientLog7DaysOrOlder(string filepath)
    {
        var logName = Path.GetFileName(filepath);
        var start = logName.IndexOf('_') + 1;
        var length = 15;
        var dateTimeString = logName.Substring(start, length);
        var dateTime = DateTime.ParseExact(dateTimeString, "yyyyMMdd_HHmmss", null);

        if ((DateTime.Now - dateTime).TotalDays >= 7)
        {
            return true;
        }

        return false;
    }
}
