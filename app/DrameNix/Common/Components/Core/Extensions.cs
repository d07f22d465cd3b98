/*
 * Holds small helpers for date parsing, millisecond formatting, Unix-epoch conversion, retrying an
 * action and building query strings, plus event arguments for a connection change.
 */
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Threading;

namespace DrameNix.Common.Components.Core
{
    public static class Extensions
    {
        public static DateTime? ToFormattedDate(this string dateTimeStr, string dateFmt)
        {
            DateTime? dt = null;
            // Returns null when the text is null or does not match dateFmt exactly. Whitespace is
            // allowed around and within the value.
            if (DateTime.TryParseExact(dateTimeStr, dateFmt, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out var parsedDt))
                dt = parsedDt;

            return dt;
        }

        /// <summary>
        /// Truncates to whole seconds without zero-padding. For example, 125000 gives 125 s, which
        /// is 2 min and 5 s, shown as "2:5".
        /// </summary>
        public static string ToMinutesAndSeconds(this long ts)
        {
            int totalSeconds = (int)(ts / 1000);
            int totalMinutes = totalSeconds / 60;
            int totalSecondsOfMinutes = totalSeconds - (totalMinutes * 60);
            return string.Format("{0}:{1}", totalMinutes, totalSecondsOfMinutes);
        }

        /// <summary>
        /// Reads the string as milliseconds since the epoch, with an unspecified Kind. For example,
        /// "1000" gives 00:00:01 on 1 Jan 1970, and non-numeric text throws FormatException.
        /// </summary>
        public static DateTime ToDateTime(this string unixTimeStamp)
        {
            DateTime dtDateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            return dtDateTime.AddMilliseconds(Convert.ToInt64(unixTimeStamp));
        }

        public static void RetryAction(Action action, int retryInterval, int retryCount = 3)
        {
            RetryAction<object>(()=>
                {
                    action.Invoke();
                    return null;
                }, retryInterval, retryCount);
        }

        /// <summary>
        /// Sleeps only between attempts. With count 3 and interval 500 it makes three tries with
        /// two pauses, then throws AggregateException holding all three errors. A count of 0 throws
        /// an empty AggregateException without calling the action.
        /// </summary>
        public static T RetryAction<T>(Func<T> action, int retryInterval, int retryCount = 3)
        {
            var exceptions = new List<Exception>();

            for (int retry = 0; retry < retryCount; retry++)
            {
                try
                {
                    if (retry > 0)
                        Thread.Sleep(retryInterval);
                    return action();
                }
                catch (Exception ex)
                {
                    exceptions.Add(ex);
                }
            }

            throw new AggregateException(exceptions);
        }

        /// <summary>
        /// Every pair gets a leading '&amp;' and nothing is URL-encoded. For example, {a:1,b:2}
        /// gives "&amp;a=1&amp;b=2"; hideValue masks each value.
        /// </summary>
        public static string ToQueryString(this Dictionary<string, string> dictionary, bool hideValue = false)
        {
            var sb = new StringBuilder();
            foreach (var kvp in dictionary)
            {
                sb.AppendFormat("&{0}={1}", kvp.Key, hideValue ? "***********" : kvp.Value);
            }

            return sb.ToString();
        }

    }

    public class InternetConnectionChangesEventArgs : EventArgs
    {
        public string Name { get; set; }
        public int SignalStrength { get; set; }

        public InternetConnectionChangesEventArgs(string name, int strength)
        {
            Name = name;
            SignalStrength = strength;
        }
    }
}
