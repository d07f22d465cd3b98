/*
 * Reads the default settings from the main INI file in the shared configuration folder. It always
 * returns an object: the filled one when the read succeeds, otherwise a new empty
 * ApplicationSettings.
 */
using C9Logging.Contracts;

namespace DrameNix.Common.Components.ApplicationConfiguration
{
    public class IniApplicationSettingsFileService : IniApplicationSettingFileServiceBase<IDefaultApplicationSettings>
    {
        public IniApplicationSettingsFileService(ILogService logService)
            : base(logService)
        {
        }

        public override IDefaultApplicationSettings Get()
        {
            var appSettings = new ApplicationSettings();
            if (FillData(appSettings, ConfigurationPath, FileName))
            {
                _logService.Info(
                    $"Getting ini settings: retrieved. Path={ConfigurationPath}, File=QuabeViaProps");

                return appSettings;
            }

            _logService.Warn(
                $"Getting ini settings: reverting to default. Path={ConfigurationPath}, File=QuabeViaProps");

            // A second fresh instance is returned so that values partly set by a Fill that threw
            // are not passed on.
            return new ApplicationSettings();
        }
    }
}
