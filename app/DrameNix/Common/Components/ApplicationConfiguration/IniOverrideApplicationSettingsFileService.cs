/*
 * Reads and writes VDI override settings, kept in a VDI subfolder under a file name prefixed
 * according to the VDI mode. InitVdiMode must run first and takes effect only once. After that,
 * Get, Set and SetAsync work only in Required mode and throw in any other mode. Get reads the
 * override file when it exists and otherwise falls back to the default file, so a first VDI
 * session starts from the default values. Writes always go to the override file, and synchronous
 * writes back up and prune inside the VDI folder.
 */
using System;
using System.IO;
using System.Threading.Tasks;

using C9Logging.Contracts;
using DrameNix.Common.Components.Gateway;

namespace DrameNix.Common.Components.ApplicationConfiguration
{
    public class IniOverrideApplicationSettingsFileService
        : IniApplicationSettingFileServiceBase<IOverriddenApplicationSettings>,
        IVdiAwareApplicationSettingFileService<IOverriddenApplicationSettings>
    {
        private const string DEFAULT_PREFIX = "";
        private const string OVERRIDE_FOLDER = "VDI";

        private const string VDI_WFO_PREFIX = "VDI_WFO_";

        private const string VDI_WFO_PROXY_PREFIX = "VDI_WFO_PROXY_";


        /// <summary>
        /// Changed only by InitVdiMode and only while it equals NotInitialized, so later calls are
        /// ignored.
        /// </summary>
        public OverrideMode OverrideMode { get; private set; }

        /// <summary>
        /// This and the two properties below are set only when override is required; they stay null
        /// otherwise.
        /// </summary>
        protected string OverriddenConfigurationPath { get; set; }

        protected string OverriddenConfigurationFilePath { get; set; }

        protected string OverriddenFileName { get; set; }

        /// <summary>
        /// Backups go to the VDI folder under the override name, so pruning after Set counts only
        /// override files.
        /// </summary>
        protected override string ConfigurationFileBackupPath
        {
            get { return Path.Combine(OverriddenConfigurationPath, OverriddenFileName + DateTime.Now.ToString("_ddMMyyyyhhmmss") + EXTENSION); }
        }

        public IniOverrideApplicationSettingsFileService(ILogService logService) 
            : base(logService)
        {
        }

        /// <summary>
        /// GetPrefix throws for unknown modes before OverrideMode is assigned, which leaves it
        /// NotInitialized so a later call can try again.
        /// </summary>
        public void InitVdiMode(VdiMode vdiMode, int useRpcProxy)
        {
            if (OverrideMode == OverrideMode.NotInitialized)
            {
                if (vdiMode == VdiMode.NotVDI)
                {
                    OverrideMode = OverrideMode.NotRequired;
                }
                else
                {
                    // WorkFromOffice with useRpcProxy 1 gives "VDI_WFO_PROXY_QuabeViaProps".
                    // InitializationError gives an empty prefix, so the override file in the VDI
                    // folder is named like the default file.
                    OverriddenFileName = GetPrefix(vdiMode, useRpcProxy) + FileName;
                    OverriddenConfigurationPath = Path.Combine(ConfigurationPath, OVERRIDE_FOLDER);
                    OverriddenConfigurationFilePath = Path.Combine(OverriddenConfigurationPath, OverriddenFileName + EXTENSION);

                    OverrideMode = OverrideMode.Required;

                    _logService.Info($@"Init VDI mode for settings: OverriddenFileName:{OverriddenFileName}, Path:{OverriddenConfigurationFilePath}");
                }

                _logService.Info($"Init VDI mode for settings: {vdiMode} - {OverrideMode}");
            }
        }

        public override IOverriddenApplicationSettings Get()
        {
            if (OverrideMode != OverrideMode.Required)
            {
                throw new InvalidOperationException("Override ini file should not be called");
            }

            var appSettings = new OverriddenApplicationSettings();
            // Only the exact override file is checked. When it is missing, the default folder and
            // base name are read, and the next Set creates the override file.
            var exists = File.Exists(OverriddenConfigurationFilePath);
            var fileName = !exists ? FileName: OverriddenFileName;
            var path = !exists ? ConfigurationPath: OverriddenConfigurationPath;

            if (FillData(appSettings, path, fileName))
            {
                _logService.Info($"Getting ini override settings: retrieved. Path={path}, File={fileName}");
                return appSettings;
            }

            _logService.Warn($"Getting ini override settings: reverting to default. Path={path}, File={fileName}");

            return new OverriddenApplicationSettings();
        }

        public override bool Set(IOverriddenApplicationSettings applicationSettings)
        {
            if (OverrideMode != OverrideMode.Required)
            {
                throw new InvalidOperationException("Override ini file loader should not be called");
            }

            // Pruning matches OverriddenFileName in the VDI folder. With an empty prefix that name
            // equals the default name, but the folder still differs.
            return Save(applicationSettings, OverriddenConfigurationPath, 
                OverriddenConfigurationFilePath, ConfigurationFileBackupPath, OverriddenFileName);
        }

        public override async Task<bool> SetAsync(IOverriddenApplicationSettings applicationSettings)
        {
            if (OverrideMode != OverrideMode.Required)
            {
                throw new InvalidOperationException("Override ini file loader should not be called");
            }

            return await SaveAsync(applicationSettings, OverriddenConfigurationPath, OverriddenConfigurationFilePath);
        }

        /// <summary>
        /// Examples: WorkFromOffice with useRpcProxy 1 gives "VDI_WFO_PROXY_", and any other number
        /// gives "VDI_WFO_". NotVDI never arrives here from InitVdiMode but still maps to the empty
        /// prefix.
        /// </summary>
        private static string GetPrefix(VdiMode mode, int useRpcProxy)
        {
            switch (mode)
            {
                case VdiMode.NotVDI:
                case VdiMode.InitializationError:
                    return DEFAULT_PREFIX;
                case VdiMode.WorkFromOffice:
                    if (useRpcProxy == 1)
                    {
                        return VDI_WFO_PROXY_PREFIX;
                    }
                    return VDI_WFO_PREFIX;
                default:
                    throw new InvalidOperationException($"Invalid VDI Mode: {mode}");
            }
        }
    }
}
