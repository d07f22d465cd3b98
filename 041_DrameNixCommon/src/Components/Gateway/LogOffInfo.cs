/*
 * Log-off schedule data: a name and Id, an Enabled flag, one flag per weekday and a time split
 * into hours and minutes, with no range checks on either.
 */
namespace DrameNix.Common.Components.Gateway
{
    public class LogOffInfo
    {
        public string ScheduleName { get; set; }
        public bool Sunday { get; set; }
        public bool Monday { get; set; }
        public bool Tuesday { get; set; }
        public bool Wednesday { get; set; }
        public bool Thursday { get; set; }
        public bool Friday { get; set; }
        public bool Saturday { get; set; }
        public int LogOffHours { get; set; }
        public int LogOffMinutes { get; set; }
        public int ScheduleId { get; set; }
        public bool Enabled{get;set;}

    }
}
