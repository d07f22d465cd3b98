/*
 * Converts DateTime values to millisecond or second counts since 1970-01-01, to ISO-style text,
 * and to an elapsed-time clock string measured against the local current time.
 */
using System;

namespace DrameNix.Common.Extensions
{
    public static class DateTimeExtensions
    {
        public static readonly DateTime UnixDefaultDateTime = new DateTime(1970, 1, 1);

        /// <summary>
        /// Gives the same result as ToUnixEpochMs; DateTime subtraction ignores Kind, and the cast
        /// drops any fraction, e.g. 1970-01-01 00:00:02 gives 2000.
        /// </summary>
        public static long ToEpochTime(this DateTime dateTime)
        {
            TimeSpan t = dateTime - new DateTime(1970, 1, 1);
            return (long) t.TotalMilliseconds;
        }

        public static string ToIso(this DateTime dateTime, bool addZone = false)
        {
            // The K specifier already writes the offset for Local or Utc values, so addZone only
            // appends Z to Unspecified values.
            string result = dateTime.ToString("yyyy-MM-ddTHH:mm:ss.fffK");
            return addZone && dateTime.Kind == DateTimeKind.Unspecified ? result + "Z" : result;
        }

        /// <summary>
        /// Returns "00:00" for an unset start, "mm:ss" below one hour and "HH:mm:ss" otherwise,
        /// e.g. a start 1 h 2 min 3 s ago gives "01:02:03", and 75 s ago gives "01:15".
        /// </summary>
        public static string ToElapsedSeconds(this DateTime startTime)
        {
            if (startTime == default(DateTime))
            {
                return "00:00";
            }

            DateTime now = DateTime.Now;
            TimeSpan elapsedTime = now - startTime;
            var elapsedTimeMinSecPart = string.Format("{0:00}:{1:00}",
                elapsedTime.Minutes, elapsedTime.Seconds);
            return elapsedTime.Hours <= 0
                ? elapsedTimeMinSecPart
                : string.Format("{0:00}:{1}", elapsedTime.Hours, elapsedTimeMinSecPart);
        }

        public static long ToUnixEpochMs(this DateTime time)
        {
            return (long)(time - UnixDefaultDateTime).TotalMilliseconds;
        }

        public static long ToUnixEpochSeconds(this DateTime time)
        {
            // The cast truncates toward zero, so 1.9 s after the epoch gives 1.
            return (long)(time - UnixDefaultDateTime).TotalSeconds;
        }
    }
}
