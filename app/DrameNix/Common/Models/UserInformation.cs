/*
 * Holds user and firm names; TimeZoneOffset renders the current local offset, for example "UTC
 * -05:00:00".
 */
using System;

namespace DrameNix.Common.Models
{
    public class UserInformation
    {
        public string UserName { get; set; }

        public string FirmName { get; set; }

        public string TimeZoneOffset => "UTC " + TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now);
    }
}
