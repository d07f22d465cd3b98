/*
 * Archiver variant that first asks the gateway service to start client log rotation at login, then
 * starts the shared archive poller. At logoff it cancels the poller's token source, disposes it
 * and clears the field, so a repeated logoff does nothing and the next login creates a new source.
 */
using C9Logging.Contracts;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.OS;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Concurrency;

namespace DrameNix.Common.Components.MediaLogUpload
{
    public class MediaLogArchiveStandard : MediaLogArchiverBase
    {
        private readonly IGatewayService _gatewayService;

        public MediaLogArchiveStandard(
            IGatewayService gatewayService,
            ITaskFactory taskFactory,
            ISystemIOService systemIoService,
            ILogService logService, 
            IUserInfoCacheService userInfoCacheService) 
            : base(taskFactory, systemIoService, logService, userInfoCacheService)
        {
            _gatewayService = gatewayService;
        }

        public override void OnLogin(string pathToMoveLogs = "")
        {
            // The rotation request runs before the poller starts, on every login.
            _gatewayService.StartClientLogRotation(20000, 24, 7);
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
