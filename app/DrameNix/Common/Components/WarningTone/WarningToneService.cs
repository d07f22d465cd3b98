/*
 * Decides whether warning tones apply to ring-down, intercom, shout-down and PBX calls, and drives
 * the gateway's beep-tone playout to match. A LoginCompleted event queues a start action that sets
 * Started and configures the gateway from user preferences. OnLogOff queues a stop action that
 * sends the default results and clears state. UpdateSession and UpdatePbxSession work out a
 * per-call WarningToneStatus on the caller's thread, then queue an action that records it by call
 * reference. For ordinary sessions, and for PBX calls with enableLocal, that action also has the
 * strategy combine all calls and executes the results against the previous ones. _sessions and
 * _previous change only inside queued actions.
 */
using C9Logging.Contracts;
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Concurrency;
using DrameNix.Common.Events;
using DrameNix.Common.Extensions;
using C9StateMachine;
using Prism.Events;
using Prism.Mvvm;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DrameNix.Common.Components.WarningTone
{
    public class WarningToneService : BindableBase, IWarningToneService
    {
        /// <summary>
        /// Levels must be strictly greater than this to warn, so a session whose BeepLvl is exactly
        /// -90 gets no tone. WarningToneStatus.NoWarning also uses it as its level.
        /// </summary>
        public static readonly int WARNING_TONE_MIN_LEVEL = -90;
        private ILogService _logService;
        private IUserPreferenceCacheService _userPreferenceCacheService;
        private IGatewayService _gatewayService;
        private IUserInfoCacheService _userInfoCacheService;
        private const string BeepFileName = "beep_tone.wav";
        private readonly IConcurrentActionPriorityQueue _queue;

        /// <summary>
        /// Holds the latest status for each call reference, and the strategy combines every entry
        /// on each update. Entries are overwritten, not removed, when a call goes quiet, and the
        /// table is only emptied at logoff.
        /// </summary>
        private readonly Dictionary<string, WarningToneStatus> _sessions = new Dictionary<string, WarningToneStatus>();
        private readonly IWarningToneStrategy _strategy;

        /// <summary>
        /// Holds the local time of the last system-time push to the gateway, and stays null until
        /// the first push.
        /// </summary>
        private DateTime? _lastSyncTime;

        /// <summary>
        /// Holds the results last sent to the gateway. Each Execute receives it as the baseline, so
        /// it must be replaced right after every Execute.
        /// </summary>
        private WarningToneResults _previous = WarningToneResults.Default;
        /// <summary>
        /// Exists only while started with both warning tone and local notification enabled.
        /// Otherwise it is null, and UpdateSession skips all local-notification handling.
        /// </summary>
        private Session _localNotificationSession;
        /// <summary>
        /// Set on every UpdateServerTime call, even before start, so queued actions pass the newest
        /// server time to the gateway.
        /// </summary>
        private long _serverTime;

        public WarningToneService(ILogService logService, IEventAggregator eventAggregator, IUserPreferenceCacheService userPreferenceCacheService, IGatewayService gatewayService, IUserInfoCacheService userInfoCacheService, IApplicationSettingsCacheService applicationSettingsCacheService, IConcurrentActionQueueFactory concurrentActionQueueFactory, IAudioProfileStore audioProfileStore)
        {
            _logService = logService;
            _userPreferenceCacheService = userPreferenceCacheService;
            _gatewayService = gatewayService;
            _userInfoCacheService = userInfoCacheService;

            // The constructor does not start the service; Started stays false until the queued
            // login action runs.
            eventAggregator.GetEvent<LoginCompleted>().Subscribe(OnLoginCompleted);

            _strategy = new StandardWarningToneStrategy(audioProfileStore);
            _queue = concurrentActionQueueFactory.GetOrCreate();
            _queue.Start();
        }

        public bool Started { get; private set; }

        private bool CanExecute()
        {
            return Started;
        }

        /// <summary>
        /// Compares case-insensitively, then again with spaces removed, so "Acme Corp" equals
        /// "acmecorp". Two null-or-empty names count as equal, while exactly one empty name does
        /// not.
        /// </summary>
        private bool IsNameEqual(string firmName1, string firmName2)
        {
            if (string.IsNullOrEmpty(firmName1) && string.IsNullOrEmpty(firmName2))
                return true;
            if (string.IsNullOrEmpty(firmName1) || string.IsNullOrEmpty(firmName2))
                return false;
            return firmName1.ToLowerInvariant() == firmName2.ToLowerInvariant() || firmName1.ToLowerInvariant().Replace(" ", "") == firmName2.ToLowerInvariant().Replace(" ", "");
        }

        /// <summary>
        /// The three state-specific checks return false when not started or when offline. Otherwise
        /// they call ShouldWarn without a call reference, so the intercom shortcut there never
        /// applies to them.
        /// </summary>
        public bool IsRingDownSessionWarningToneActivated(Session session, RingDownState state)
        {
            if (!CanExecute() || state.IsOffline)
                return false;

            return ShouldWarn(session);
        }

        public bool IsIntercomSessionWarningToneActivated(Session session, IntercomState state)
        {
            if (!CanExecute() || state.IsOffline)
                return false;

            return ShouldWarn(session);
        }

        public bool IsShoutDownSessionWarningToneActivated(Session session, ShoutDownState state)
        {
            if (!CanExecute() || state.IsOffline)
                return false;

            return ShouldWarn(session);
        }

        /// <summary>
        /// Runs on the queue, and the guard makes a repeated login event a no-op.
        /// </summary>
        private void LoginCompletedAction()
        {
            if (Started)
                return;

            Started = true;

            // Enable beep tone in Gateway
            if (_userPreferenceCacheService.General.WarningToneEnabled)
            {
                // The 32 flags are packed into a single int by CopyTo, with flag 0 as the
                // lowest-order bit, and that int goes to the gateway.
                BitArray beepFlags = new BitArray(32);

                beepFlags[0] = _userPreferenceCacheService.General.ShoutDownNotificationEnabled;
                beepFlags[1] = true;
                beepFlags[12] = true;
                beepFlags[8] = _userPreferenceCacheService.General.IcmBeepToneNotificationEnabled;

                int[] beepFlagsArray = new int[1];
                beepFlags.CopyTo(beepFlagsArray, 0);
                _gatewayService.EnableBeepTone(_userPreferenceCacheService.General.WarningToneVolume,
                    _userPreferenceCacheService.General.WarningToneLocalNotificationEnabled,
                    beepFlagsArray[0]);
                
                if (_userPreferenceCacheService.General.WarningToneLocalNotificationEnabled)
                {
                    _localNotificationSession = new Session
                    {
                        BeepLvl = _userPreferenceCacheService.General.WarningToneVolume,
                        BeepLocal = SessionBeepLocalEnum.on.ToString()
                    };
                }
            }

            _logService.Info($"Warning tone service has been started, Enabled={_userPreferenceCacheService.General.WarningToneEnabled}, Volume={_userPreferenceCacheService.General.WarningToneVolume}, Local Notifitication={_userPreferenceCacheService.General.WarningToneLocalNotificationEnabled} - user logged in");
        }

        /// <summary>
        /// Runs on the queue. Default is executed against _previous before _previous is reset, so
        /// the gateway gets the transition back to the default state.
        /// </summary>
        private void LogoffAction()
        {
            if (!Started)
                return;
            Started = false;
            _localNotificationSession = null;
            WarningToneResults.Default.Execute(_previous, _gatewayService, _serverTime);
            _logService.Info("Warning tone service has been stopped due to logged off");
            _previous = WarningToneResults.Default;
            _sessions.Clear();
        }

        private void OnLoginCompleted(UserInfo a)
        {
            // Only enqueues, so the start action runs in order with other queued updates.
            _queue.Enqueue(LoginCompletedAction);
        }

        /// <summary>
        /// Returns a completion source that completes after LogoffAction has run on the queue. It
        /// returns null when the queue is missing or not started; in that case nothing is stopped,
        /// and callers must check for null.
        /// </summary>
        public TaskCompletionSource<object> OnLogOff()
        {
            _logService.Info("WarningToneService: OnLogOff started.");
            var queue = _queue;

            if (queue != null && queue.IsStarted)
            {
                var tcs = new TaskCompletionSource<object>();
                _queue.Enqueue(() =>
                {
                    LogoffAction();
                    tcs.SetResult(null); // Signal completion
                    _logService.Info("WarningToneService: OnLogOff finished.");
                });
                return tcs;
            }
            _logService.Info("WarningToneService: OnLogOff finished.");

            return null;
        }

        /// <summary>
        /// True when tones are enabled, the preference volume is above the minimum, and the
        /// session's firm differs from the logged-in firm. The session's own beep level is not
        /// consulted.
        /// </summary>
        private bool ShouldRecordOnly(Session session)
        {
            string firmName = _userInfoCacheService?.Value?.LoginInfo?.FirmName;
            return _userPreferenceCacheService.General.WarningToneEnabled
            && _userPreferenceCacheService.General.WarningToneVolume > WARNING_TONE_MIN_LEVEL
            && !IsNameEqual(firmName, session.Fname);
        }

        /// <summary>
        /// For an intercom call reference with ICM beep enabled, only the level counts. Otherwise a
        /// session from the user's own firm with BeepLocal "off" is excluded. For example, BeepLvl
        /// -20 with "off" gives false for the same firm, but true for another firm since -20 &gt;
        /// -90.
        /// </summary>
        private bool ShouldWarn(Session session, string c9Ref = null)
        {
            if (session == null)
                return false;

            if (!string.IsNullOrEmpty(c9Ref) && CallButtonTypes.GetCallType(c9Ref) == CallType.Intercom && _userPreferenceCacheService.General.IcmBeepToneNotificationEnabled)
            {
                return session.BeepLvl > WARNING_TONE_MIN_LEVEL;
            }

            // Skip if the session initiated from the same firm but the setting is off
            string firmName = _userInfoCacheService?.Value?.LoginInfo?.FirmName;
            if (session.BeepLocal == SessionBeepLocalEnum.off.ToString()
                && IsNameEqual(firmName, session.Fname))
                return false;

            return session.BeepLvl > WARNING_TONE_MIN_LEVEL;
        }

        /// <summary>
        /// Server time is always stored, but pushes to the gateway are throttled to one per five
        /// minutes of local time. After a sync at 10:00, a call at 10:04 is skipped and a call at
        /// 10:05 pushes.
        /// </summary>
        public void UpdateServerTime(long serverTime, DateTime localTime)
        {
            _serverTime = serverTime;
            if (!CanExecute())
                return;

            if (!_lastSyncTime.HasValue || localTime - _lastSyncTime.Value >= TimeSpan.FromMinutes(5))
            {
                _gatewayService.UpdateBeepToneSysTime(_serverTime);
                _lastSyncTime = localTime;
            }
        }

        public bool UpdateSession(string c9Ref, bool statusActive, bool hasVolume, AudioDeviceTarget device,
            IList<Session> sessions, bool recording)
        {
            sessions = sessions?.Where(x => x != null).ToList(); //workaround to fix the exception

            // Nulls are dropped first, so a list of only nulls reaches the checks as empty, while
            // a null list returns false.
            if (!CanExecute() || sessions == null)
                return false;

            var tones = sessions.Where(session => ShouldWarn(session, c9Ref)).ToList();
            var useLocal = false;
            var enableLocal = false;

            // Local handling needs the local session, audio volume and at least one session.
            // useLocal records that no session warned on its own.
            if (_localNotificationSession != null && hasVolume && sessions.Any())
            {
                if (!tones.Any())
                {
                    useLocal = true;
                    // Local notification
                }
                // On a recorded call, the local session is added as a tone. Shout-down calls also
                // need the shout-down preference, and intercom calls need the ICM preference.
                if (recording)
                {
                    // Call recording detected, check if beep lvl is above the threshold, 
                    // if so add local notifcation to trigger the beep tone to be played
                    CallType? callType = CallButtonTypes.GetCallType(c9Ref);
                    if (callType != CallType.Intercom || _userPreferenceCacheService.General.IcmBeepToneNotificationEnabled)
                    {
                        if (callType == CallType.ShoutDown)
                        {
                            if (_userPreferenceCacheService.General.ShoutDownNotificationEnabled)
                            {
                                tones.Add(_localNotificationSession);
                            }
                        }
                        else
                        {
                            tones.Add(_localNotificationSession);
                        }
                    }
                }
            }

            // Enable warning beep tone on the other firm's user interface
            IList<Session> tonesRecording = null;
            // With still no tones, it falls back to sessions from other firms that qualify for
            // recording-only notice, gated by call type in the same way.
            if (!tones.Any())
            {
                CallType? callType = CallButtonTypes.GetCallType(c9Ref);
                if (callType != CallType.Intercom || _userPreferenceCacheService.General.IcmBeepToneNotificationEnabled)
                {
                    if (callType == CallType.ShoutDown)
                    {
                        if (_userPreferenceCacheService.General.ShoutDownNotificationEnabled)
                        {
                            tonesRecording = sessions.Where(ShouldRecordOnly).ToList();
                        }
                    }
                    else
                    {
                        tonesRecording = sessions.Where(ShouldRecordOnly).ToList();
                    }
                }
            }

            WarningToneStatus status;
            // No volume, or an inactive call, gives NoWarning. Tones give the highest BeepLvl with
            // playout on, so tones at -30 and -10 yield -10. A recording-only notice uses the
            // preference volume with playout off.
            if (!hasVolume)
                status = WarningToneStatus.NoWarning;
            else if (statusActive)
            {
                if (tones.Any())
                {
                    var level = tones.Max(s => s.BeepLvl);
                    status = new WarningToneStatus(c9Ref, level, device, true);
                    // enableLocal becomes true only when the tones came from the sessions
                    // themselves. If they came only from the local session, it stays false.
                    if (!useLocal)
                    {
                        enableLocal = true;
                        // Add LocalNotification when user interface closed
                    }
                }
                else if (tonesRecording != null && tonesRecording.Any())
                {
                    var level = _userPreferenceCacheService.General.WarningToneVolume;
                    status = new WarningToneStatus(c9Ref, level, device, false);
                }
                else
                    status = WarningToneStatus.NoWarning;
            }
            else
                status = WarningToneStatus.NoWarning;

            // Update the playout
            _queue.Enqueue(UpdateSessionAction, c9Ref, status); // Don't wait for the queue execution

            return enableLocal;
        }

        private void UpdateSessionAction(string c9Ref, WarningToneStatus status)
        {
            // Storing before calculating lets the strategy see this call's new status alongside
            // every other call's latest one.
            _sessions[c9Ref] = status;
            var results = _strategy.CalculateWarningToneResults(_sessions);
            results.Execute(_previous, _gatewayService, _serverTime);
            _previous = results;
        }

        /// <summary>
        /// The level always comes from the preference volume, not from any session, and the method
        /// returns false on every path.
        /// </summary>
        public bool UpdatePbxSession(string c9Ref, bool statusActive, bool enableLocal, AudioDeviceTarget device)
        {
            if (!CanExecute())
                return false;

            WarningToneStatus status;
            if (statusActive)
            {
                var level = _userPreferenceCacheService.General.WarningToneVolume;
                status = new WarningToneStatus(c9Ref, level, device, true);
            }
            else
                status = WarningToneStatus.NoWarning;

            // Update the playout
            _queue.Enqueue(UpdatePbxSessionAction, c9Ref, enableLocal, status); // Don't wait for the queue execution

            return false;
        }

        private void UpdatePbxSessionAction(string c9Ref, bool enableLocal, WarningToneStatus status)
        {
            // The check compares by reference with the shared NoWarning instance, so any
            // constructed status starts the channel tone for this call.
            if (status != WarningToneStatus.NoWarning)
            {
                _gatewayService.StartChannelTone(c9Ref, BeepFileName.GetEntryPath(), status.Level, WarningToneResults.INTERVAL, _serverTime);
            }
            else
            {
                _gatewayService.StopChannelTone(c9Ref);
            }

            // Only with enableLocal does the PBX call join the shared table and the combined
            // results; otherwise just its channel tone changes.
            if (enableLocal)
            {
                _sessions[c9Ref] = status;
                var results = _strategy.CalculateWarningToneResults(_sessions);
                results.Execute(_previous, _gatewayService, _serverTime);
                _previous = results;
            }
        }
    }
}
