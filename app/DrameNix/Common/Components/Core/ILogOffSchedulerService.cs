/*
 * Declares log-off scheduling helpers with a settable user info cache. It computes DateTime
 * log-off days and a TimeSpan until the warning, from the log-off, current and warning times.
 */
using DrameNix.Common.Components.UserPreferences;
using System;

namespace DrameNix.Common.Components.Core
{
    public interface ILogOffSchedulerService
    {
        IUserInfoCacheService UserInfoCacheService { get; set; }
        bool LogOffScheduleEnabled();
        DateTime GetNearestLogOffDayUtcTo(DateTime day);
        DateTime GetLogOffDayUtc(int day);
        TimeSpan DetermineTimeUntilWarningIsShown(DateTime logOffTime, DateTime currentTime, TimeSpan warningTime);
        bool IsTimeTillWarningLessThanFifteenMinutes(TimeSpan warningTime);
    }
}
