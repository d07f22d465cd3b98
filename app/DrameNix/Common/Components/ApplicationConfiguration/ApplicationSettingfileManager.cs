/*
 * Loads and saves application settings from two file services: one holds default settings and one
 * holds VDI override settings. When the override service reports Required mode, Load hands back a
 * composed object that pairs default settings with freshly read override settings. Otherwise Load
 * passes the input through, or reads the default file when the input is null. Save and SaveAsync
 * split a composed object back into its two parts and write each to its own service. SetVdi
 * forwards the VDI mode to the override service; with the INI override service, Required mode is
 * set only through that call.
 */
using DrameNix.Common.Components.Gateway;
using System;
using System.Threading.Tasks;

namespace DrameNix.Common.Components.ApplicationConfiguration
{
    public class ApplicationSettingFileManager : IApplicationSettingFileManager
    {
        private readonly IApplicationSettingsFileService<IDefaultApplicationSettings> _defaultFileService;
        private readonly IVdiAwareApplicationSettingFileService<IOverriddenApplicationSettings> _overrideFileService;

        public ApplicationSettingFileManager(
            IApplicationSettingsFileService<IDefaultApplicationSettings> defaultFileService,
            IVdiAwareApplicationSettingFileService<IOverriddenApplicationSettings> overrideFileService)
        {
            _defaultFileService = defaultFileService;
            _overrideFileService = overrideFileService;
        }

        public IApplicationSettings Load(IApplicationSettings currentSetting)
        {
            // In override mode the result is always a composed object, and a new one is built on
            // every call unless the input is already composed.
            if (_overrideFileService.OverrideMode == OverrideMode.Required)
            {
                if (currentSetting is IComposedApplicationSettings)
                {
                    return currentSetting;
                }

                // A null input, or one that is neither composed nor default, is replaced by a
                // fresh read of the default file.
                var defaultSetting = currentSetting as IDefaultApplicationSettings;
                if (defaultSetting == null)
                {
                    defaultSetting = _defaultFileService.Get();
                }

                // The override part is read from the override service on every call here, so
                // changes to the override file are picked up whenever a new composed object is
                // built.
                return new ComposedApplicationSettings(defaultSetting, _overrideFileService.Get());
            }

            // Outside override mode any non-null input, composed or not, is returned unchanged.
            if (currentSetting == null)
            {
                currentSetting = _defaultFileService.Get();
            }

            return currentSetting;
        }

        public void SetVdi(VdiMode mode, int useRpcProxy)
        {
            _overrideFileService.InitVdiMode(mode, useRpcProxy);
        }

        /// <summary>
        /// A composed object writes both files and a default-only object writes one. Any other
        /// type, or null, returns false without writing anything.
        /// </summary>
        public bool Save(IApplicationSettings applicationSettings)
        {
            var composedSettings = applicationSettings as IComposedApplicationSettings;
            if (composedSettings != null)
            {
                // The default result is held, and the override write still runs even when the
                // default write failed. The method returns true only when both writes succeed.
                var result = _defaultFileService.Set(composedSettings.GetDefaultSettings());
                return _overrideFileService.Set(composedSettings.GetOverrideSettings()) && result;
            }

            var defaultSettings = applicationSettings as IDefaultApplicationSettings;
            if (defaultSettings != null)
            {
                return _defaultFileService.Set(defaultSettings);
            }

            return false;
        }

        public async Task<bool> SaveAsync(IApplicationSettings applicationSettings)
        {
            var composedSettings = applicationSettings as IComposedApplicationSettings;
            if (composedSettings != null)
            {
                // The two writes run one after the other, never in parallel; the override write
                // starts only after the default write finishes.
                var result = await _defaultFileService.SetAsync(composedSettings.GetDefaultSettings());
                return await _overrideFileService.SetAsync(composedSettings.GetOverrideSettings()) && result;
            }

            var defaultSettings = applicationSettings as IDefaultApplicationSettings;
            if (defaultSettings != null)
            {
                return await _defaultFileService.SetAsync(defaultSettings);
            }

            return false;
        }
    }
}
