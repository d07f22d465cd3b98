/*
 * Tracks whether the Windows session is locked and combines that with the user's
 * DisableOnLockedScreen preference to tell callers whether button input should be ignored. The
 * constructor subscribes to SystemEvents.SessionSwitch, whose handler keeps the lock flag current,
 * and IsUsbInputDisabled reads that flag on demand.
 */
using C9Logging.Contracts;
using DrameNix.Common.Components.UserPreferences;
using Microsoft.Win32;

namespace DrameNix.Common.Services
{
    public class DesktopSettingsService : IDesktopSettingsService
    {
        private readonly ILogService _logService;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        /// <summary>
        /// Starts false, so until a lock event arrives after construction the session counts as
        /// unlocked, even if it was already locked.
        /// </summary>
        private bool _isDesktopLocked;

        public DesktopSettingsService(ILogService logService, IUserPreferenceCacheService userPreferenceCacheService)
        {
            _logService = logService;
            _userPreferenceCacheService = userPreferenceCacheService;
            SystemEvents.SessionSwitch += (SystemEvents_SessionSwitch);
        }

        private void SystemEvents_SessionSwitch(object sender, SessionSwitchEventArgs e)
        {
            // Only the lock and unlock reasons change the flag; other switch reasons, such as
            // remote connects, leave it as it was.
            if (e.Reason == SessionSwitchReason.SessionLock)
            {
                //I left the desktop
                _isDesktopLocked = true;
            }
            else if (e.Reason == SessionSwitchReason.SessionUnlock)
            {
                //I returned to the desktop
                _isDesktopLocked = false;
            }
        }

        public bool IsUsbInputDisabled()
        {
            // Both conditions are needed: locked with the preference off, or unlocked with it on,
            // returns false.
            if (_userPreferenceCacheService.General.DisableOnLockedScreen && _isDesktopLocked)
            {
                _logService.Info($"DisableOnLockedScreen={_userPreferenceCacheService.General.DisableOnLockedScreen}, ButtonBoard or Cloudhub disabled due to locked screen and user pressed a button");
                return true;
            }
            return false;
        }
    }
}
