/*
 * Tracks whether the Windows session is locked through SystemEvents.SessionSwitch. It reports USB
 * input as disabled only while locked and when the DisableOnLockedScreen preference is on. The
 * flag starts false, so a session already locked at construction counts as unlocked until the next
 * lock event. Switch reasons other than lock and unlock leave the flag unchanged.
 */
#nullable enable
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Contracts;
using Microsoft.Win32;
using C9Logging.Contracts;

namespace DrameNix.Common.Services
{
    public class DesktopSettingsService : IDesktopSettingsService
    {
        private readonly ILogService _logService;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private bool _isDesktopLocked;

        public DesktopSettingsService(ILogService logService, IUserPreferenceCacheService userPreferenceCacheService)
        {
            _logService = logService;
            _userPreferenceCacheService = userPreferenceCacheService;
            // SystemEvents is static, so this subscription keeps the instance referenced for the
            // life of the process.
            SystemEvents.SessionSwitch += SystemEvents_SessionSwitch;
        }

        private void SystemEvents_SessionSwitch(object sender, SessionSwitchEventArgs e)
        {
            if (e.Reason == SessionSwitchReason.SessionLock)
            {
                _isDesktopLocked = true;
            }
            else if (e.Reason == SessionSwitchReason.SessionUnlock)
            {
                _isDesktopLocked = false;
            }
        }

        public bool IsUsbInputDisabled()
        {
            // The preference is read on every call, so a change takes effect immediately. Each
            // disabled result is logged.
            if (_userPreferenceCacheService.General.DisableOnLockedScreen && _isDesktopLocked)
            {
                _logService.Info($"DisableOnLockedScreen={_userPreferenceCacheService.General.DisableOnLockedScreen}, ButtonBoard or Cloudhub disabled due to locked screen and user pressed a button");
                return true;
            }
            return false;
        }
    }
}
