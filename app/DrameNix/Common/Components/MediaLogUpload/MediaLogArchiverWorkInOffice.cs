/*
 * Archiver variant that only starts the shared archive poller at login, without the gateway
 * rotation request the standard variant makes. At logoff it cancels, disposes and clears the token
 * source, so a repeated logoff does nothing.
 */
using C9Logging.Contracts;
using DrameNix.Common.Components.OS;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Concurrency;

namespace DrameNix.Common.Components.MediaLogUpload
{
    public class MediaLogArchiverWorkInOffice : MediaLogArchiverBase
    {
        public MediaLogArchiverWorkInOffice(
            ITaskFactory taskFactory,
            ISystemIOService systemIoService,
            ILogService logService,
            IUserInfoCacheService userInfoCacheService) 
            : base(taskFactory, systemIoService, logService, userInfoCacheService)
        {
        }

        public override void OnLogin(string pathToMoveLogs = "")
        {
            // With the default empty path, Path.Combine returns just the zip name, so zips are
            // written relative to the current directory.
            StartArchivePoller(pathToMoveLogs);
        }

        public override void OnLogOff()
        {
            Cts?.Cancel();
            Cts?.Dispose();
            Cts = null;
        }
    }
}
