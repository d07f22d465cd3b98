/*
 * Exits the application at an admin-configured weekly logoff time, with a countdown warning
 * beforehand. OnLogin reads the cached logoff info, and LogOffSchedulerService turns the enabled
 * weekdays and hour/minute into the next logoff instant, which is stored in local time.
 * ScheduleLogOffTime waits until fifteen minutes before that instant (or less if already inside
 * the window), then DelayUntilLogOff shows a banner, starts a per-minute countdown banner and
 * balloon, and exits when its delay completes. Two cancellation sources are shared: one for the
 * logoff chain, one for the countdown display only. Extending from the banner or balloon adds 60
 * minutes and restarts the chain; OnLogOff cancels everything.
 */
using C9CloudHub.Contracts.Services;
using C9Logging.Contracts;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.Events;
using DrameNix.Common.UserInterfaceControl;
using QuabeVia.Components.Authentication.LoginServices;
using Prism.Events;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace QuabeVia.Components.Services
{
    public class LogOffScheduler : ILogOffScheduler
    {
        /// <summary>
        /// Cancels the whole logoff chain (the wait for the warning and the wait for the exit);
        /// replaced on each login and each extension.
        /// </summary>
        private CancellationTokenSource _cts;
        /// <summary>
        /// Cancels only the countdown loop in StartBannerTimer; cancelling it stops the banner and
        /// balloon but not the pending exit.
        /// </summary>
        private CancellationTokenSource _fifteenMinuteTimerCts;
        /// <summary>
        /// Local-time target; extensions move it forward, and ScheduleLogOffTime measures from it
        /// rather than asking the service again.
        /// </summary>
        private DateTime _localLogOffTime;
        /// <summary>
        /// Set only while a countdown is running, so DelayScheduledLogoff ignores extend requests
        /// outside the warning window.
        /// </summary>
        private bool _canDelay;

        private readonly ILogService _logService;
        private readonly IUserInfoCacheService _userInfoCacheService;
        private readonly INotificationService _notificationService;
        private readonly IEventAggregator _eventAggregator;
        private readonly IUserInterfaceControlService _userInterfaceControlService;
        private readonly ITaskFactory _taskFactory;
        private readonly ILogOffSchedulerService _logOffSchedulerService;
        private readonly IDispatcherProvider _dispatcherProvider;
        private readonly ICloudHubService _cloudHubService;

        public LogOffScheduler(ILogService logService, IUserInfoCacheService userInfoCacheService, INotificationService notificationService, IEventAggregator eventAggregator, IUserInterfaceControlService userInterfaceControlService, ILogOffSchedulerService logOffSchedulerService, ITaskFactory taskFactory, IDispatcherProvider dispatcherProvider, ICloudHubService cloudHubService)
        {
            _logService = logService;
            _userInfoCacheService = userInfoCacheService;
            _notificationService = notificationService;
            _eventAggregator = eventAggregator;
            _userInterfaceControlService = userInterfaceControlService;
            _logOffSchedulerService = logOffSchedulerService;
            _taskFactory = taskFactory;
            _dispatcherProvider = dispatcherProvider;
            _cloudHubService = cloudHubService;
        }

        public void OnLogin()
        {
            // Cancels any earlier schedule first, so a repeated login does not leave two pending
            // exits.
            DisposeLogoffScheduleCancellationTokens();
            DisposeFifteenMinuteTimerCancellationToken();

            // Also guards LogOffScheduleEnabled, which reads LogOffInfo.Enabled without a null
            // check.
            if (_logOffSchedulerService.UserInfoCacheService.Value.LogOffInfo == null)
            {
                return;
            }

            if(!ValidateLogOffSchedule())
            {
                return;
            }

            _cts = new CancellationTokenSource();
            var ctsToken = _cts.Token;

            // Started without awaiting so OnLogin returns at once; the schedule then runs on its
            // own until cancelled.
            ScheduleLogOffTime(ctsToken);
        }

        public void OnLogOff()
        {
            _logService.Debug("LogOffScheduler: Cancellation tokens cancelled by logout.");
            DisposeLogoffScheduleCancellationTokens();
            DisposeFifteenMinuteTimerCancellationToken();
        }

        private void StartLogOff()
        {
            _logService.Kpi("LogOffScheduler: Starting logoff");

            // Runs the exit through the dispatcher, whatever thread the delay continuation resumed
            // on.
            _dispatcherProvider.Dispatcher.Invoke(() =>
                 _userInterfaceControlService.ExitApplicationAsync(ExitFrom.ExpiredLogoffTime)
            );
        }

        private bool ValidateLogOffSchedule()
        {
            if (!_logOffSchedulerService.LogOffScheduleEnabled())
            {
                _logService.Info("LogOffScheduler: Not enabled.");
                _canDelay = false;
                return false;
            }

            if(!GetLocalLogOffTime())
            {
                _logService.Info("LogOffScheduler: Failed to get valid logoff date and time.");
                _canDelay = false;
                return false;
            }

            return true;
        }

        private bool GetLocalLogOffTime()
        {
            // The service works in UTC and returns DateTime.MinValue when no weekday is chosen;
            // converting to local time lets later arithmetic compare against DateTime.Now.
            _localLogOffTime = _logOffSchedulerService.GetNearestLogOffDayUtcTo(DateTime.Now).ToLocalTime();

            if (_localLogOffTime == DateTime.MinValue)
            {
                return false;
            }

            _logService.Info($"LogOffScheduler: Logout time scheduled for {_localLogOffTime}.");
            return true;
        }

        private async Task ScheduleLogOffTime(CancellationToken cancellationToken)
        {
            try
            {
                // Extensions stay refused during the waiting phase until StartBannerTimer sets
                // this again.
                _canDelay = false;

                var fifteenMinutes = TimeSpan.FromMinutes(15);
                // Example: logoff 17:00, now 16:00 gives 45 minutes to wait, then the 15-minute
                // countdown. Now 16:50 gives −5 minutes, meaning the warning point has passed. The
                // service picks a logoff strictly after now, so the result stays above −15
                // minutes.
                var timeUntilWarning = _logOffSchedulerService.DetermineTimeUntilWarningIsShown(_localLogOffTime, DateTime.Now, fifteenMinutes);
                _logService.Debug($"LogOffScheduler: TimeUntilWarning={timeUntilWarning}");

                NotificationCountDownValue = 15;
                if (_logOffSchedulerService.IsTimeTillWarningLessThanFifteenMinutes(timeUntilWarning))
                {
                    // Example: −5 minutes gives 15 − 5 = 10 minutes left until logoff, and the
                    // countdown starts at 10 instead of 15.
                    var minutesUntilLogoff = TimeSpan.FromMinutes(15) - timeUntilWarning.Duration();
                    _logService.Debug($"LogOffScheduler: timeUntilLogOff={minutesUntilLogoff}");

                    // Math.Round rounds halves to even by default, so 2.5 minutes shows as 2.
                    NotificationCountDownValue = (int)Math.Round(minutesUntilLogoff.TotalMinutes);

                    DelayUntilLogOff(minutesUntilLogoff, cancellationToken);
                    return;
                }
                
                await _taskFactory.Delay(timeUntilWarning, cancellationToken);

                // Not awaited; DelayUntilLogOff catches its own cancellation.
                DelayUntilLogOff(fifteenMinutes, cancellationToken);
            }
            catch (TaskCanceledException)
            {
                _logService.Debug("LogOffScheduler: ScheduleLogOffTime cancelled either due to logoff or user extending time.");
            }
        }

        private async Task DelayUntilLogOff(TimeSpan delayTillLogoff, CancellationToken cancellationToken)
        {
            try
            {
                // This banner is separate from the countdown banner that StartBannerTimer
                // publishes.
                _cloudHubService.ShowBanner("Scheduled logout. You'll be logged out of Dalmemex as per the logout schedule set up by your admin.", NotificationLevel.Error, true);
                // StartBannerTimer is async void: it runs up to its first await and returns, so
                // the countdown runs alongside the delay below.
                StartBannerTimer();

                // Uses the logoff-chain token, so closing the countdown banner or balloon does not
                // stop the exit; only OnLogOff or an extension does.
                await Task.Delay(delayTillLogoff, cancellationToken);
                StartLogOff();
            }
            catch (TaskCanceledException)
            {
                _logService.Debug("LogOffScheduler: DelayUntilLogOff cancelled either due to logoff or user extending time.");
            }
        }

        private async void StartBannerTimer()
        {
            // Fresh source per countdown; DelayScheduledLogoff cancels and discards the previous
            // one before a new countdown starts.
            _fifteenMinuteTimerCts = new CancellationTokenSource();
            var localCtsToken = _fifteenMinuteTimerCts.Token;

            _canDelay = true;

            var notificationItem = DisplayNotificationBanner();
            DisplayNotificationBalloon();

            // One decrement per minute: starting at 15, the loop ends after 15 waits when the
            // value reaches 0, about when the logoff delay finishes.
            while (NotificationCountDownValue >= 1)
            {
                try
                {
                    await _taskFactory.Delay(TimeSpan.FromMinutes(1), localCtsToken);
                    NotificationCountDownValue = NotificationCountDownValue - 1;
                    notificationItem.CountDown = NotificationCountDownValue;
                    DisplayNotificationBalloon();
                }
                catch (OperationCanceledException)
                {
                    _logService.Debug("LogOffScheduler: Notification banner and balloon cancelled either due to logoff or user extending time.");
                    break;
                }
            }

            // Cleanup runs both when the countdown reaches zero and when it is cancelled;
            // afterwards extensions are refused, including after the user merely closes the
            // banner.
            CloseNotificationBanner(notificationItem);
            CloseBalloonNotification();
            DisposeFifteenMinuteTimerCancellationToken();

            _canDelay = false;
        }

        private void DisposeLogoffScheduleCancellationTokens()
        {
            // Cancel before Dispose so pending delays observe the cancellation; null-conditionals
            // make repeated calls harmless.
            _cts?.Cancel();
            _cts?.Dispose();
            _cts = null;
        }

        private void DisposeFifteenMinuteTimerCancellationToken()
        {
            _fifteenMinuteTimerCts?.Cancel();
            _fifteenMinuteTimerCts?.Dispose();
            _fifteenMinuteTimerCts = null;
        }

        private void DelayScheduledLogoff()
        {
            // All three must hold: a countdown is running and both sources are live. A click after
            // the banner closed, or after logout, is ignored.
            if (!_canDelay || _cts == null || _fifteenMinuteTimerCts == null)
            {
                return;
            }

            _logService.Info("LogOffScheduler: User delayed scheduled logoff by 60 minutes");
            // Example: 17:00 becomes 18:00. Rescheduling at 16:50 then waits 55 minutes and warns
            // again at 17:45.
            _localLogOffTime = _localLogOffTime + (TimeSpan.FromMinutes(60));
            _logService.Info($"LogOffScheduler: New logout time scheduled for {_localLogOffTime}.");

            // Cancelling the old chain stops its pending exit; cancelling the countdown source
            // ends the old banner and balloon loop.
            DisposeLogoffScheduleCancellationTokens();
            DisposeFifteenMinuteTimerCancellationToken();

            _cts = new CancellationTokenSource();
            var ctsToken = _cts.Token;

            ScheduleLogOffTime(ctsToken);
        }

        /// <summary>
        /// Minutes shown on the banner and balloon. ScheduleLogOffTime sets it before each
        /// countdown, and StartBannerTimer decrements it.
        /// </summary>
        private int NotificationCountDownValue { get; set; }

        /// <summary>
        /// The extend option reschedules; close only stops the countdown, and the exit still
        /// happens at the scheduled time.
        /// </summary>
        private MultiOptionClickableCountDownNotificationItem DisplayNotificationBanner()
        {
            return _notificationService.PublishMultiOptionClickableCountDownNotification(
                "Scheduled Logout. ",
                "EXTEND 60 MINS",
                optionCommand: () =>
                                        {
                                            _logService.Info("LogOffScheduler: User clicked EXTEND on notification banner.");
                                            DelayScheduledLogoff();
                                        },
                closeCommand: () =>
                                        {
                                            _logService.Info("LogOffScheduler: User closed notification banner.");
                                            DisposeFifteenMinuteTimerCancellationToken();
                                        },
                notificationLevel: NotificationLevel.Error,
                countDown: NotificationCountDownValue,
                persist: true);
        }

        private void CloseNotificationBanner(MultiOptionClickableCountDownNotificationItem notificationItem)
        {
            notificationItem.RemoveItem();
        }

        private void CloseBalloonNotification()
        {
            _eventAggregator.GetEvent<LogOffScheduleCloseBalloonEvent>().Publish();
        }

        private void DisplayNotificationBalloon()
        {
            // 1 gives "1 minute"; 0 or 2 gives "0 minutes" or "2 minutes".
            var minutesText = NotificationCountDownValue.ToString() + " minute" + (NotificationCountDownValue == 1 ? "" : "s");

            _eventAggregator.GetEvent<LogOffScheduleBalloonNotificationEvent>()
                .Publish(new LogOffScheduleBalloonNotificationEventInfo(
                    "Scheduled Logout",
                    "You will be logged out of Dalmemex Trader in " + minutesText + " as per the logout schedule set up by your administrator."));
        }

        /// <summary>
        /// Close and Ok act the same, stopping only the countdown; Extend reschedules. Any other
        /// value does nothing.
        /// </summary>
        public void OnNotificationBalloonClosing(LogOffBalloonCloseAction closeAction)
        {
            switch (closeAction)
            {
                case LogOffBalloonCloseAction.Close:
                    {
                        _logService.Info("LogOffScheduler: User clicked CLOSE on balloon notification.");
                        DisposeFifteenMinuteTimerCancellationToken();
                    }
                    break;

                case LogOffBalloonCloseAction.Ok:
                    {
                        _logService.Info("LogOffScheduler: User clicked OK on balloon notification.");
                        DisposeFifteenMinuteTimerCancellationToken();
                    }
                    break;

                case LogOffBalloonCloseAction.Extend:
                    {
                        _logService.Info("LogOffScheduler: User clicked EXTEND on balloon notification.");
                        DelayScheduledLogoff();
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Computes logoff times from the cached LogOffInfo; every method reads LogOffInfo directly, so
    /// it must be non-null.
    /// </summary>
    public class LogOffSchedulerService : ILogOffSchedulerService
    {
        public LogOffSchedulerService(IUserInfoCacheService userInfoCacheService) =>
            UserInfoCacheService = userInfoCacheService;

        public IUserInfoCacheService UserInfoCacheService { get; set; }

        public bool LogOffScheduleEnabled() => UserInfoCacheService.Value.LogOffInfo.Enabled;

        /// <summary>
        /// Example: logoff 17:00, now 16:50, warning 15 minutes: 10 − 15 = −5 minutes.
        /// </summary>
        public TimeSpan DetermineTimeUntilWarningIsShown(DateTime logOffTime, DateTime currentTime, TimeSpan warningTime) =>
            logOffTime - currentTime - warningTime;

        /// <summary>
        /// True only for negative spans shorter than 15 minutes: −5 gives true; −20, 0 and +5 give
        /// false.
        /// </summary>
        public bool IsTimeTillWarningLessThanFifteenMinutes(TimeSpan warningTime)
        {
            if (warningTime < TimeSpan.Zero && TimeSpan.Compare(warningTime.Duration(), TimeSpan.FromMinutes(15)) == -1)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Builds one candidate per enabled weekday within the current Sunday-started UTC week,
        /// then takes the earliest strictly after the given time.
        /// </summary>
        public DateTime GetNearestLogOffDayUtcTo(DateTime day)
        {
            var dayAsUtc = day.ToUniversalTime();

            var upcomingLogOffTimesUtc = new System.Collections.Generic.List<DateTime>();

            if (UserInfoCacheService.Value.LogOffInfo.Sunday) { upcomingLogOffTimesUtc.Add(GetLogOffDayUtc((int)DayOfWeek.Sunday)); }
            if (UserInfoCacheService.Value.LogOffInfo.Monday) { upcomingLogOffTimesUtc.Add(GetLogOffDayUtc((int)DayOfWeek.Monday)); }
            if (UserInfoCacheService.Value.LogOffInfo.Tuesday) { upcomingLogOffTimesUtc.Add(GetLogOffDayUtc((int)DayOfWeek.Tuesday)); }
            if (UserInfoCacheService.Value.LogOffInfo.Wednesday) { upcomingLogOffTimesUtc.Add(GetLogOffDayUtc((int)DayOfWeek.Wednesday)); }
            if (UserInfoCacheService.Value.LogOffInfo.Thursday) { upcomingLogOffTimesUtc.Add(GetLogOffDayUtc((int)DayOfWeek.Thursday)); }
            if (UserInfoCacheService.Value.LogOffInfo.Friday) { upcomingLogOffTimesUtc.Add(GetLogOffDayUtc((int)DayOfWeek.Friday)); }
            if (UserInfoCacheService.Value.LogOffInfo.Saturday) { upcomingLogOffTimesUtc.Add(GetLogOffDayUtc((int)DayOfWeek.Saturday)); }

            // No weekday enabled: MinValue is the sentinel that GetLocalLogOffTime checks.
            if (upcomingLogOffTimesUtc.Count == 0)
            {
                return DateTime.MinValue;
            }

            // Among future candidates, the smallest difference is simply the earliest time.
            var nearestLogOffTime = upcomingLogOffTimesUtc.Where(nearestDate => nearestDate > dayAsUtc)
                                                    .OrderBy(nearestDate => nearestDate - dayAsUtc)
                                                    .FirstOrDefault();

            // FirstOrDefault on an empty sequence yields DateTime.MinValue, so MinValue here means
            // every chosen time this week is already past; each is then moved one or two weeks on. Non-empty
            // list is guaranteed above, so Min() cannot throw.
            if (nearestLogOffTime == DateTime.MinValue)
            {
                // Example: only Monday 09:00 UTC enabled and today is Wednesday. This week's
                // Monday is past, so +7 days gives next Monday, which Min picks.
                nearestLogOffTime = (
                    from date
                        in upcomingLogOffTimesUtc.SelectMany(date => new[] { date.AddDays(7), date.AddDays(14) })
                    where (date > dayAsUtc)
                    select date
                    ).Min();
            }
                
            return nearestLogOffTime;
        }

        /// <summary>
        /// The day argument is a DayOfWeek value, 0 for Sunday through 6 for Saturday.
        /// </summary>
        public DateTime GetLogOffDayUtc(int day)
        {
            // Local midnight converted to UTC can fall on the previous UTC day. For example, at
            // UTC+2, Monday 00:00 local is Sunday 22:00 UTC, and the week is counted from that
            // day.
            var calculatedDateTimeKindUTC = DateTime.Today.ToUniversalTime();

            var calculatedDateTimeKindUSWeekDays = (int)calculatedDateTimeKindUTC.DayOfWeek;

            // Subtracting the weekday number moves back to Sunday of that UTC week.
            var calculatedDateTimeKindUSStartOfTheWeek = calculatedDateTimeKindUTC.AddDays(-calculatedDateTimeKindUSWeekDays);

            // Drops the time of day so that day offsets start from 00:00 UTC.
            var calculatedDateTimeKindUSDayAtMidnight = new DateTime(calculatedDateTimeKindUSStartOfTheWeek.Year, calculatedDateTimeKindUSStartOfTheWeek.Month, calculatedDateTimeKindUSStartOfTheWeek.Day, 0, 0, 0, DateTimeKind.Utc);

            var calculatedDateTimeKindUSDayAtSelectedDay = calculatedDateTimeKindUSDayAtMidnight.AddDays(day);

            // LogOffHours and LogOffMinutes are treated as UTC. Example: Sunday 00:00 UTC plus 5
            // days, 17 hours and 30 minutes gives Friday 17:30 UTC.
            var calculatedDateTimeKindUSDayAtSelectedHour = calculatedDateTimeKindUSDayAtSelectedDay.AddHours(UserInfoCacheService.Value.LogOffInfo.LogOffHours);

            return calculatedDateTimeKindUSDayAtSelectedHour.AddMinutes(UserInfoCacheService.Value.LogOffInfo.LogOffMinutes);
        }
    }
}
