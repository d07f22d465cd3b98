/*
 * Deletes stale activity records on a background loop that acts only inside a configured daily
 * time window. Initialize reads the window, the wake-up interval and the age limit from app
 * settings. When local recording is enabled and those settings are usable, it starts
 * RepeatUntilCancelled on the task service. Each pass inside the window runs Clean, which first
 * removes records whose recording file is missing and that are over a day old, then removes every
 * record older than the age limit.
 */
using C9Logging.Contracts;
using DrameNix.Common.Components.ActivityRecord;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Concurrency;
using DrameNix.Common.Models;
using DrameNix.Contracts;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using IRefreshLoginService = DrameNix.Common.Components.ActivityRecord.IRefreshLoginService;

namespace QuabeVia.Components.ApiAnalytics
{
	public class CallRecordJanitor : ICallRecordJanitor
	{
		private readonly ILogService _logService;
		private readonly IDbActivityRecordService _dbActivityRecordService;
		private readonly IUserPreferenceCacheService _userPreferenceCacheService;
		private readonly IAppSettingsService _appSettingsService;
		private readonly IRefreshLoginService _refreshLoginService;
		private readonly ITaskService _taskService;
		private string _recordingPath;
		private int _sleepInterval;
		private int _recordAgeInDays;

		public CallRecordJanitor(ILogService logService, IUserPreferenceCacheService userPreferenceCacheService,
			IAppSettingsService appSettingsService, IDbActivityRecordService dbActivityRecordService, IRefreshLoginService refreshLoginService,
			ITaskService taskService)
		{
			_logService = logService;
			_userPreferenceCacheService = userPreferenceCacheService;
			_appSettingsService = appSettingsService;
			_dbActivityRecordService = dbActivityRecordService;
			_refreshLoginService = refreshLoginService;
			_taskService = taskService;
		}

		public void Initialize(string recordingPath)
		{
			if (!_userPreferenceCacheService.CallAnalytics.IsLocalRecordingEnabled())
			{
				return;
			}
			_recordingPath = recordingPath;
			var uarCleanupSchedule = _appSettingsService.Get(StringAppSetting.CrJanitorLocalTimeRange);
			var uarSleepIntervalInMins = _appSettingsService.Get(IntegerAppSetting.CrJanitorSleepIntervalMinutes);
			var uarRecordAgeInDays = _appSettingsService.Get(IntegerAppSetting.CrJanitorOldRecordAgeInDays);
			// The range is expected as start-end, so "01:00:00-03:00:00" splits into two times. A
			// missing setting gives a null split, and a value with more or fewer dashes gives a
			// length other than two; both return below without starting the loop.
			var startEndSplit = uarCleanupSchedule?.Split("-".ToCharArray());

			if (uarSleepIntervalInMins == null || startEndSplit?.Length != 2)
			{
				return;
			}

			_sleepInterval = uarSleepIntervalInMins.Value;
			// When no age is configured, records older than 90 days are removed.
			_recordAgeInDays = uarRecordAgeInDays ?? 90;
			_taskService.Run(() => RepeatUntilCancelled(Clean, startEndSplit[0], startEndSplit[1]));

		}

		/// <summary>
		/// The loop never ends. A failed attempt is logged and still waits the sleep interval before
		/// the next one.
		/// </summary>
		private void RepeatUntilCancelled(Action action, string startTime, string endTime)
		{
			while (true)
			{
				try
				{
					if (IsCleanupTime(startTime, endTime))
					{
						action.Invoke();
					}
				}
				catch (Exception ex)
				{
					_logService.Error(ex);
				}
				// The sleep follows every pass, whether or not the window was open, so the window
				// is checked once per interval; an interval of 30 means two checks an hour.
				Thread.Sleep(TimeSpan.FromMinutes(_sleepInterval));
			}
		}

		private bool IsCleanupTime(string startTime, string endTime)
		{
			try
			{
				var now = DateTime.Now;
				// ParseExact with only a time yields that time on today's date, so the comparison
				// is against today's window. With "01:00:00" and "03:00:00", 02:15 is inside, but
				// exactly 01:00:00 is not, because both bounds are exclusive.
				var start = DateTime.ParseExact(startTime, "HH:mm:ss", CultureInfo.InvariantCulture);
				var end = DateTime.ParseExact(endTime, "HH:mm:ss", CultureInfo.InvariantCulture);
				return now > start && now < end;
			}
			catch (Exception e)
			{
				// A malformed time is written to the console and counts as outside the window, so
				// the loop keeps running without cleaning.
				Console.WriteLine(e);
			}
			return false;
		}

		private void Clean()
		{
			CleanUarsByFileName();
			CleanOldUars();
		}

		internal void CleanOldUars()
		{
			// The cutoff is the current local epoch time minus the age limit. For 90 days that is
			// 7,776,000,000 ms, and every record whose TsNow is at or before that point is
			// selected.
			var uars = _dbActivityRecordService.GetAllUars().Where(x =>
					x.TsNow <=
					_refreshLoginService.LocalTimeEpochMs - (long)TimeSpan.FromDays(_recordAgeInDays).TotalMilliseconds)
				.ToList();
			if (uars.Count > 0)
			{
				// Per-record log lines are written only when the delete reports exactly as many
				// rows as were selected; any other count logs nothing.
				if (uars.Count == _dbActivityRecordService.DeleteUar(uars.Select(x => x.Id)))
				{
					foreach (var uar in uars)
					{
						_logService.Info(
							$"Universal_Activity_Records older than days={_recordAgeInDays} rowdata=\"{uar}\" deleted");
					}
				}
			}
		}

		internal void CleanUarsByFileName()
		{
			var uars = _dbActivityRecordService.GetUarsWithFileName();
			foreach (var u in uars)
			{
				var fileWithoutExtension = Path.GetFileNameWithoutExtension(u.File);
				// A record qualifies only when no file with its base name and any of the five
				// recording extensions exists in the recording folder. An empty base name is
				// skipped.
				if (!string.IsNullOrEmpty(fileWithoutExtension) &&
					!File.Exists(Path.Combine(_recordingPath, $"{fileWithoutExtension}.m4a")) &&
					!File.Exists(Path.Combine(_recordingPath, $"{fileWithoutExtension}.opus")) &&
				    !File.Exists(Path.Combine(_recordingPath, $"{fileWithoutExtension}.lin")) &&
				    !File.Exists(Path.Combine(_recordingPath, $"{fileWithoutExtension}.wav")) &&
				    !File.Exists(Path.Combine(_recordingPath, $"{fileWithoutExtension}.c9w")))
				{
					// All records sharing the base name are fetched again, and only those at least
					// 24 hours old (86,400,000 ms) are taken. A record whose file is missing but
					// that is newer than a day is left for a later pass.
					var uarsToBeCleaned = _dbActivityRecordService.GetUarsByFile(fileWithoutExtension).Where(x =>
							x.TsNow <=
							_refreshLoginService.LocalTimeEpochMs - TimeSpan.FromHours(24).TotalMilliseconds)
						.ToList();
					if (uarsToBeCleaned.Count > 0)
					{
						if (uarsToBeCleaned.Count == _dbActivityRecordService.DeleteUar(uarsToBeCleaned.Select(x => x.Id)))
						{
							foreach (var uar in uarsToBeCleaned)
							{
								_logService.Info($"Universal_Activity_Records rowdata=\"{uar}\" deleted");
							}
						}
					}

				}
			}
		}
	}
}
