/*
 * Keeps a per-session copy of the hub settings record and writes firmware version and function-key
 * changes back through a protobuf REST service, always with the query cmd=cloudHub and
 * action=settings. CloudHubSettings starts null; Load fills it from the first record of a
 * successful GET, and each save path loads first when it is still null. A firmware PUT that
 * returns a non-success status leaves that version in _firmwareRetry, and the next
 * SaveFunctionKeys call resends it before saving keys. OnLogOn triggers the first load, and
 * OnLogOff drops both the cached record and any pending retry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DrariRia.Dto;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.FunctionKeys;
using DrameNix.Common.Models;
using DrameNix.Contracts;
using Prism.Mvvm;
using C9Logging.Contracts;

namespace QuabeVia.Components.ButtonBoard.CloudHub
{
    public class CloudHubSettingsService : BindableBase, ICloudHubSettingsService
    {
        private static readonly string _action = "settings";

        private static readonly string _command = "cloudHub";
        /// <summary>
        /// Names of the Settings entries holding the left, middle and right key assignments;
        /// SaveFunctionKeys and GetFunctionKey both find entries by exact name match on these.
        /// </summary>
        public const string FunctionKeyLeft = "FunctionKey0";
        public const string FunctionKeyMiddle = "FunctionKey1";
        public const string FunctionKeyRight = "FunctionKey2";
        private readonly ILogService _logService;
        private readonly IProtobufService _protobufService;
        /// <summary>
        /// Firmware version whose PUT got a non-success status, or null when nothing is pending; a
        /// successful firmware save or OnLogOff clears it, while an exception during the PUT leaves
        /// it unchanged.
        /// </summary>
        private string _firmwareRetry;

        public CloudHubSettingsService(ILogService logService, IProtobufService protobufService)
        {
            _logService = logService;
            _protobufService = protobufService;
        }

        public DrariRia.Dto.CloudHub CloudHubSettings { get; private set; }


        /// <summary>
        /// Acts only when settings are loaded and hold a non-null version that differs: stored
        /// "1.2" with "1.3" given saves, "1.2" given does nothing, and before the first load
        /// nothing happens.
        /// </summary>
        public async Task SetupFirmwareVersion(String firmwareVersion)
        {
            if (CloudHubSettings?.FirmwareVersion != null && CloudHubSettings.FirmwareVersion != firmwareVersion)
            {
                await SaveFirmwareVersion(firmwareVersion);
            }
        }

        public async Task LoadFunctionKeys()
        {
            // Loading only when nothing is cached means repeated calls within a session cause at
            // most one successful GET.
            if (CloudHubSettings == null)
            {
                await Load();
            }
        }

        /// <summary>
        /// On a success status the cached record is replaced by the first returned record and true
        /// is returned; a non-success status keeps the old value and returns false, and any
        /// exception, including First on an empty result, is logged and also yields false.
        /// </summary>
        private async Task<bool> Load()
        {
            var queryParameters = new Dictionary<string, string>
			{ 
                { "cmd", _command }, 
                { "action", _action }
            };
            try
            {
                var result = await _protobufService.GetAsync<DrariRia.Dto.CloudHub>(queryParameters, "Error on Deserializing result from Contact Rest Call");
                if (result.IsSuccessStatusCode)
                {
                    CloudHubSettings = result.Data.First();
                    return true;
                }
            }
            catch (Exception ex)
            {
                _logService.Error(ex, "CloudHub Protobuf failed to return data");
            }
            return false;
        }

        private async Task<bool> SaveFirmwareVersion(String firmwareVersion)
        {
            var data = new DrariRia.Dto.CloudHub();
            try
            {
                if (CloudHubSettings == null)
                {
                    var loadResult = await Load();
                    if (!loadResult)
                    {
                        _logService.Log(LogLevel.Error, "CloudHub Settings failed to load");
                        return false;
                    }
                }

                // Skips the PUT when the stored version already matches, returning false although
                // nothing failed.
                if (CloudHubSettings?.FirmwareVersion == firmwareVersion)
                {
                    return false;
                }
                var queryParameters = new Dictionary<string, string>
					{ { "cmd", _command }, { "action", _action } };
                data.FirmwareVersion = firmwareVersion;
                var saveResult = await _protobufService.PutAsync(queryParameters, data);
                if (saveResult.IsSuccessStatusCode)
                {
                    // The cache changes only after the server accepts the PUT, so it mirrors what
                    // was stored.
                    CloudHubSettings.FirmwareVersion = data.FirmwareVersion;
                    _firmwareRetry = null;
                    return true;
                }
                _firmwareRetry = firmwareVersion;
            }
            catch (Exception ex)
            {
                _logService.Error(ex, "Failed to save Firmware Version");
            }
            return false;
        }

        /// <summary>
        /// Sends in one PUT only the keys whose value differs from the cached entry of the same
        /// name, plus the firmware version; a key with no cached entry counts as changed unless its
        /// new value is null. Example: cached left "Hold" and middle "Mute", no right; ("Hold",
        /// "Close", "Hold") sends middle and right. On success each sent entry updates its cached
        /// twin or is appended.
        /// </summary>
        public async Task<bool> SaveFunctionKeys(string functionKey1, string functionKey2, string functionKey3)
        {
            var data = new DrariRia.Dto.CloudHub();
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
            // The retry result is not checked; key saving goes on either way.
            if (!string.IsNullOrEmpty(_firmwareRetry))
            {
                await SaveFirmwareVersion(_firmwareRetry);
            }
            if (functionKey1 != CloudHubSettings.Settings.FirstOrDefault(x => x.Name == FunctionKeyLeft)?.Value)
            {
                functionKeys.Add(
                        new CloudHubSetting
                        {
                            Active = true,
                            Name = FunctionKeyLeft,
                            Value = functionKey1
                        });
            }
            if (functionKey2 != CloudHubSettings.Settings.FirstOrDefault(x => x.Name == FunctionKeyMiddle)?.Value)
            {
                functionKeys.Add(
                        new CloudHubSetting
                        {
                            Active = true,
                            Name = FunctionKeyMiddle,
                            Value = functionKey2
                        });
            }
            if (functionKey3 != CloudHubSettings.Settings.FirstOrDefault(x => x.Name == FunctionKeyRight)?.Value)
            {
                functionKeys.Add(
                        new CloudHubSetting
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
            // A null cached firmware version is sent as an empty string.
            data.FirmwareVersion = CloudHubSettings.FirmwareVersion ?? string.Empty;
            var queryParameters = new Dictionary<string, string>
			{ 
				{ "cmd", _command }, 
				{ "action", _action }
			};
            try
            {
                var result = await _protobufService.PutAsync(queryParameters, data);
                if (result.IsSuccessStatusCode)
                {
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
            catch (Exception ex)
            {
                _logService.Error(ex, "CloudHub FunctionKeys failed to save");
            }
            return false;
        }

        /// <summary>
        /// Anything other than Middle or Left maps to the right key. A missing entry, an unparsable
        /// value, or settings not yet loaded all give MappedFunctionKey.Close; the last case arises
        /// as a logged exception.
        /// </summary>
        public MappedFunctionKey GetFunctionKey(FunctionKeys which)
        {
            var keyname = which == FunctionKeys.Middle ? FunctionKeyMiddle
                : which == FunctionKeys.Left ? FunctionKeyLeft
                : FunctionKeyRight;
            var mappedFunctionKey = MappedFunctionKey.Close;
            try
            {
                if (!Enum.TryParse(CloudHubSettings.Settings.FirstOrDefault(x => x.Name == keyname)?.Value, out mappedFunctionKey))
                {
                    mappedFunctionKey = MappedFunctionKey.Close;
                }
            }
            catch (Exception ex)
            {
                _logService.Error(ex, "Failed to setup Function Key 1 (Left)");
            }
            return mappedFunctionKey;
        }

        public async Task OnLogOn()
        {
            await LoadFunctionKeys();
        }

        /// <summary>
        /// The next load or save fetches fresh settings, and a version from the previous session is
        /// no longer resent.
        /// </summary>
        public void OnLogOff()
        {
            CloudHubSettings = null;
            _firmwareRetry = null;
        }
    }
}
