/*
 * Shared base for version managers. It stores the logging, assembly and user cache services for
 * subclasses, and it turns a target version string into an update mode by comparing it with the
 * running assembly version. Subclasses supply the download step and the updater launch.
 */
using C9Logging.Contracts;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.FileDownload;
using DrameNix.Common.Components.UserPreferences;
using Prism.Mvvm;
using System;
using System.Threading.Tasks;

namespace DrameNix.Common.Components.AutoUpdate
{
    public abstract class VersionManagerBase : BindableBase, IVersionManager
    {
        protected readonly IUserInfoCacheService UserInfoCacheService;
        protected readonly IAssemblyService AssemblyService;
        protected readonly ILogService LogService;

        public abstract Task<bool> StartVersionManagement(string version, IProgress<DownloadProgress> progress = null);
        public abstract bool LaunchAutoUpdater();

        protected VersionManagerBase(
            ILogService logService,
            IAssemblyService assemblyService,
            IUserInfoCacheService userInfoCacheService)
        {
            LogService = logService;
            AssemblyService = assemblyService;
            UserInfoCacheService = userInfoCacheService;
        }

        /// <summary>
        /// Returns NoDownload when the target does not parse, when the current major version is
        /// above 2000, or when the versions are equal. Otherwise the sign of the comparison picks
        /// the mode. For example, target "1.4.0" against current 1.3.0 compares positive and gives
        /// Upgrade, while "1.2.0" compares negative and gives Downgrade.
        /// </summary>
        protected UpdateMode CompareVersions(string targetVersion)
        {
            var currentVersion = AssemblyService.GetAssemblyVersionObject();

            LogService.Info($"Comparing current version {currentVersion} to target version {targetVersion}");

            if (!Version.TryParse(targetVersion, out var targetVersionObject))
            {
                LogService.Info((targetVersion ?? "null") + " is not a valid target version");
                return UpdateMode.NoDownload;
            }

            // Version scheme in use does not easily compare
            if (currentVersion.Major > 2000)
            {
                return UpdateMode.NoDownload;
            }

            var comparison = targetVersionObject.CompareTo(currentVersion);

            if (comparison == 0)
                return UpdateMode.NoDownload;

            // Zero was handled above, so only negative values reach this branch.
            if (comparison <= 0)
                return UpdateMode.Downgrade;

            return UpdateMode.Upgrade;
        }

        public virtual void Dispose()
        {
        }
    }
}
