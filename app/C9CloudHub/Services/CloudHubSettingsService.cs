/*
 * Caches the CloudHub settings fetched over the protobuf REST service and writes back firmware
 * version and function-key changes. Load fills CloudHubSettings from a GET. SaveFirmwareVersion
 * and SaveFunctionKeys each load first when nothing is cached, PUT only what changed, and update
 * the cache on success. A firmware save that gets a failure status is kept in _firmwareRetry and
 * resent at the start of the next function-key save. GetFunctionKey reads the cache only and never
 * loads. OnLogOff drops the cache and the pending retry, so the next OnLogOn or LoadFunctionKeys
 * fetches again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using C9CloudHub.Contracts;
using C9CloudHub.Contracts.Services;
using C9Logging.Contracts;
using DrariRia.Dto;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.FunctionKeys;
using Prism.Mvvm;

namespace C9CloudHub.Services
{
    public class CloudHubSettingsService : BindableBase, ICloudHubSettingsService
    {
        /// <summary>
        /// Every request here carries these two values as its cmd and action parameters, so the
        /// load and both saves address the same settings resource.
        /// </summary>
        private static readonly string _action = "settings";
        private static readonly string _command = "cloudHub";

        /// <summary>
        /// Setting names under which the left, middle and right function keys are stored in
        /// CloudHubSettings.Settings; saves and lookups match entries by exact name.
        /// </summary>
        public const string FunctionKeyLeft = "FunctionKey0";
        public const string FunctionKeyMiddle = "FunctionKey1";
        public const string FunctionKeyRight = "FunctionKey2";
        /// <summary>
        /// Firmware version whose PUT returned a failure status; SaveFunctionKeys resends it first,
        /// and a successful firmware save or OnLogOff clears it.
        /// </summary>
        private string _firmwareRetry;
        private readonly ILogService _logService;
        private readonly IProtobufService _protobufService;

        public CloudHubSettingsService(ILogService logService, IProtobufService protobufService)
        {
            _logService = logService;
            _protobufService = protobufService;
        }

        /// <summary>
        /// Result of the last successful Load; null before then and again after OnLogOff.
        /// </summary>
        public CloudHub CloudHubSettings { get; private set; }

        public async Task SetupFirmwareVersion(string firmwareVersion)
        {
            // Acts only when settings are already cached with a known version that differs; with
            // no cache or a null cached version nothing is loaded or saved.
            if (CloudHubSettings?.FirmwareVersion != null && CloudHubSettings.FirmwareVersion != firmwareVersion)
            {
                await SaveFirmwareVersion(firmwareVersion);
            }
        }

        public async Task LoadFunctionKeys()
        {
            // Load runs only when nothing is cached, so repeated calls reuse the first result.
            if (CloudHubSettings == null)
                await Load();
        }

        private async Task<bool> Load()
        {
            var parameters = new Dictionary<string, string>
            {
                {"cmd", _command},
                {"action", _action}
            };

            try
            {
                var result = await _protobufService.GetAsync<CloudHub>(parameters, "Error on Deserializing result from Contact Rest Call");

                if (result.IsSuccessStatusCode)
                {
                    // Only the first returned CloudHub is kept; an empty Data makes First throw,
                    // which the catch below logs, so Load returns false.
                    CloudHubSettings = result.Data.First();
                    return true;
                }
            }
            catch (Exception e)
            {
                _logService.Error(e, "CloudHub Protobuf failed to return data");
            }

            // Reached on a failure status or any exception; CloudHubSettings keeps whatever value
            // it had before.
            return false;
        }

        private async Task<bool> SaveFirmwareVersion(string firmwareVersion)
        {
            var data = new CloudHub();

            try
            {
                // Loading first gives the comparison below and the cache update after a successful
                // PUT a settings object to work on.
                if (CloudHubSettings == null)
                {
                    var loadResult = await Load();
                    if (!loadResult)
                    {
                        _logService.Log(LogLevel.Warning, "CloudHub Settings failed to load");
                        return false;
                    }
                }

                // Skips the request when the cached version already equals the new one.
                if (CloudHubSettings?.FirmwareVersion == firmwareVersion)
                    return false;

                var parameters = new Dictionary<string, string>
                {
                    {"cmd", _command},
                    {"action", _action}
                };

                // The request body carries only the firmware version; no function-key settings are
                // sent with it.
                data.FirmwareVersion = firmwareVersion;

                var result = await _protobufService.PutAsync<CloudHub>(parameters, data, "Error on Deserializing result from CloudHub Rest Call");

                if (result.IsSuccessStatusCode)
                {
                    CloudHubSettings.FirmwareVersion = data.FirmwareVersion;
                    _firmwareRetry = null;
                    return true;
                }

                // Only a failure status records the version for retry; an exception goes to the
                // catch instead and leaves any earlier retry value unchanged.
                _firmwareRetry = firmwareVersion;
                return false;
            }
            catch (Exception e)
            {
                _logService.Error(e, "Failed to save Firmware Version");
                return false;
            }
        }

        public async Task<bool> SaveFunctionKeys(string functionKey1, string functionKey2, string functionKey3)
        {
            var data = new CloudHub();
            var functionKeys = new List<CloudHubSetting>();

            if (CloudHubSettings == null)
            {
                var loadResult = await Load();
                if (!loadResult)
                {
                    _logService.Error("CloudHub FunctionKeys failed to load");
                    return false;
                }
            }

            // A pending firmware version is resent before the key save; its result does not affect
            // the rest of this method.
            if (!string.IsNullOrEmpty(_firmwareRetry))
            {
                await SaveFirmwareVersion(_firmwareRetry);
            }

            // Only keys whose value differs from the cached one are sent. For example, with Left
            // "A" and Middle "B" cached and no Right entry, calling with ("A", "C", "D") sends
            // Middle and Right; a missing entry compares as null, so a null argument for it is not
            // sent.
            if (functionKey1 != CloudHubSettings.Settings.FirstOrDefault(x => x.Name == FunctionKeyLeft)?.Value)
            {
                functionKeys.Add(new CloudHubSetting
                {
                    Active = true,
                    Name = FunctionKeyLeft,
                    Value = functionKey1
                });
            }

            if (functionKey2 != CloudHubSettings.Settings.FirstOrDefault(x => x.Name == FunctionKeyMiddle)?.Value)
            {
                functionKeys.Add(new CloudHubSetting
                {
                    Active = true,
                    Name = FunctionKeyMiddle,
                    Value = functionKey2
                });
            }

            if (functionKey3 != CloudHubSettings.Settings.FirstOrDefault(x => x.Name == FunctionKeyRight)?.Value)
            {
                functionKeys.Add(new CloudHubSetting
                {
                    Active = true,
                    Name = FunctionKeyRight,
                    Value = functionKey3
                });
            }

            foreach (var functionKey in functionKeys)
            {
                data.Settings.Add(functionKey);
            }

            // The cached firmware version, or an empty string when none is known, travels with
            // every key save, and the PUT is made even when the key list is empty.
            data.FirmwareVersion = CloudHubSettings.FirmwareVersion ?? string.Empty;

            var parameters = new Dictionary<string, string>
            {
                {"cmd", _command},
                {"action", _action}
            };

            try
            {
                var result = await _protobufService.PutAsync<CloudHub>(parameters, data, "Error on Deserializing result from CloudHub Rest Call");

                if (result.IsSuccessStatusCode)
                {
                    // After success the cache mirrors what was sent: existing entries take the new
                    // value and names not yet cached are appended.
                    foreach (var functionKey in data.Settings)
                    {
                        var setting = CloudHubSettings.Settings.FirstOrDefault(x => x.Name == functionKey.Name);
                        if (setting != null)
                        {
                            setting.Value = functionKey.Value;
                        }
                        else
                        {
                            CloudHubSettings.Settings.Add(functionKey);
                        }
                    }

                    return true;
                }
            }
            catch (Exception e)
            {
                _logService.Error(e, "CloudHub FunctionKeys failed to save");
            }

            return false;
        }

        public MappedFunctionKey GetFunctionKey(FunctionKeys which)
        {
            // Any value other than Left or Middle maps to the right key.
            var keyname = which == FunctionKeys.Left ? FunctionKeyLeft : (which == FunctionKeys.Middle ? FunctionKeyMiddle : FunctionKeyRight);

            // StaticBroadcast is returned whenever the stored value is missing or does not parse
            // as a MappedFunctionKey, and also when nothing is cached, because the null access
            // throws into the catch.
            var fnKey = MappedFunctionKey.StaticBroadcast;

            try
            {
                var pb = CloudHubSettings.Settings.FirstOrDefault(x => x.Name == keyname)?.Value;

                if (!Enum.TryParse(pb, out fnKey))
                {
                    fnKey = MappedFunctionKey.StaticBroadcast;
                }
            }
            catch (Exception e)
            {
                _logService.Error(e, "Failed to setup Function Key 1 (Left)");
            }

            return fnKey;
        }

        public async Task OnLogOn()
        {
            await LoadFunctionKeys();
        }

        public void OnLogOff()
        {
            // With the cache and the pending retry cleared, the next OnLogOn or LoadFunctionKeys
            // fetches the settings again.
            CloudHubSettings = null;
            _firmwareRetry = null;
        }
    }
}
