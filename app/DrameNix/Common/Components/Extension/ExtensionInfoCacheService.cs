/*
 * Keeps a cached list of line extensions for the current user. The list is filled either by a
 * protobuf GET request (LoadExtensionsAsync) or from data already received (InitData), and an
 * edited list is written back with a PUT (UpdateExtensionAsync). Both fill paths resolve the
 * provider parameter from the user's PBX preference on first use, then map each received item with
 * the same defaults into Extensions. UpdateExtensionAsync reads that cached provider, so a load or
 * init should come before it; otherwise the request carries a null provider.
 */
using C9Logging.Contracts;
using DrariRia.Dto;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Models;
using Google.Protobuf;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace DrameNix.Common.Components.Extension
{
    public class ExtensionInfoCacheService : IExtensionInfoCacheService
    {
        private static readonly string _action = "pbx";
        private static readonly string _command = "V3LineExtensions";
        private static readonly string _ciscoProvider = "cisco";
        private static readonly string _nonCiscoProvider = "pbx";
        /// <summary>
        /// Preference value that selects the "cisco" provider; any other value selects "pbx".
        /// </summary>
        private static readonly string _ciscoUserPrefValue = "CiscoCallManager"; // User.Pbx.Provider

        /// <summary>
        /// Resolved once and then cached, so a later change to the preference does not change it.
        /// </summary>
        private string _provider;

        private readonly ILogService _logService;
        private readonly IProtobufService _protobufService;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly IUserInfoCacheService _userInfoCacheService;
        /// <summary>
        /// Used for items whose NumberOfAppearance is 0; it starts at 5 and is raised to 50 by a
        /// load or init whenever the preference is not the Cisco value.
        /// </summary>
        private int _defaultAppearanceCount = 5;

        public ExtensionInfoCacheService(ILogService logService, IProtobufService protobufService, IUserPreferenceCacheService userPreferenceCacheService,
            IUserInfoCacheService userInfoCacheService)
        {
            _logService = logService;
            _protobufService = protobufService;
            _userPreferenceCacheService = userPreferenceCacheService;
            _userInfoCacheService = userInfoCacheService;
        }

        public List<ExtensionInfo> Extensions { get; set; }

        public async Task<StatusResponse<ExtensionInfoList>> LoadExtensionsAsync(CancellationTokenSource tokenSource)
        {
            if (_provider == null)
                _provider = _userPreferenceCacheService.Pbx.Provider == _ciscoUserPrefValue ? _ciscoProvider : _nonCiscoProvider;

            // Unlike _provider, this reads the preference again on every call.
            if (_userPreferenceCacheService.Pbx.Provider != _ciscoUserPrefValue)
                _defaultAppearanceCount = 50;

            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "cmd", _command },
                { "action", _action },
                { "provider", _provider },
            };

            // The token source is passed through for cancellation; on a non-success status
            // Extensions keeps its previous value, and the response is still returned so the
            // caller sees the status.
            StatusResponse<ExtensionInfoList> response = await _protobufService.GetAsync<ExtensionInfoList>(parameters, "Error on Deserializing result from Contact Rest Call", null, tokenSource);

            if (response.IsSuccessStatusCode)
            {
                // Only the first list in the response is used, and First needs Data to hold at
                // least one element.
                ExtensionInfoList info = response.Data.First();
                // Unset optional flags become false, except ButtonBoardFloatEnabled and
                // AllowFloat, which become true. An empty DisplayName falls back to Extension, so
                // extension "4021" with display name "" shows "4021". A NumberOfAppearance of 0
                // takes the current default (5 for Cisco, or 50 once raised), while 3 stays 3.
                Extensions = new List<ExtensionInfo>(info.Extensions.Select(e => new ExtensionInfo
                {
                    Id = e.Id,
                    FirmLineId = e.FirmLineId,
                    Extension = e.Extension,
                    FirmDisplayName = e.FirmDisplayName,
                    DisplayName = e.DisplayName == string.Empty ? e.Extension : e.DisplayName,
                    ButtonLabel = e.ButtonLabel,
                    IsOutboundChannel = e.IsOutboundChannel ?? false,
                    IsVoicemailEnabled = e.IsVoicemailEnabled ?? false,
                    PilotNumber = e.PilotNumber,
                    IsPrimary = e.IsPrimary ?? false,
                    Divert = e.Divert ?? false,
                    DivertTarget = e.DivertTarget,
                    Ringtone = e.Ringtone,
                    RingCadence = e.RingCadence,
                    RingVolume = e.RingVolume,
                    IHoldRecallEnabled = e.IHoldRecallEnabled,
                    UHoldRecallEnabled = e.UHoldRecallEnabled,
                    ButtonBoardFloatEnabled = e.ButtonBoardFloatEnabled ?? true,
                    ToastMessageEnabled = e.ToastMessageEnabled ?? false,
                    Priority = e.Priority ?? false,
                    Privacy = e.Privacy ?? false,
                    Volume = e.Volume,
                    NumberOfAppearance = e.NumberOfAppearance == 0 ? _defaultAppearanceCount : e.NumberOfAppearance,
                    AllowFloat = e.AllowFloat ?? true,
                }));
            }

            return response;
        }

        /// <summary>
        /// Applies the same provider resolution and field mapping as LoadExtensionsAsync to data
        /// already in hand, without a request; the two mappings must stay identical for both paths
        /// to produce the same items.
        /// </summary>
        public void InitData(ExtensionInfoList data)
        {
            if (_provider == null)
                _provider = _userPreferenceCacheService.Pbx.Provider == _ciscoUserPrefValue ? _ciscoProvider : _nonCiscoProvider;

            if (_userPreferenceCacheService.Pbx.Provider != _ciscoUserPrefValue)
                _defaultAppearanceCount = 50;

            Extensions = new List<ExtensionInfo>(data.Extensions.Select(e => new ExtensionInfo
            {
                Id = e.Id,
                FirmLineId = e.FirmLineId,
                Extension = e.Extension,
                ButtonLabel = e.ButtonLabel,
                FirmDisplayName = e.FirmDisplayName,
                DisplayName = e.DisplayName == string.Empty ? e.Extension : e.DisplayName,
                IsOutboundChannel = e.IsOutboundChannel ?? false,
                IsVoicemailEnabled = e.IsVoicemailEnabled ?? false,
                PilotNumber = e.PilotNumber,
                IsPrimary = e.IsPrimary ?? false,
                Divert = e.Divert ?? false,
                DivertTarget = e.DivertTarget,
                Ringtone = e.Ringtone,
                RingCadence = e.RingCadence,
                RingVolume = e.RingVolume,
                IHoldRecallEnabled = e.IHoldRecallEnabled,
                UHoldRecallEnabled = e.UHoldRecallEnabled,
                ButtonBoardFloatEnabled = e.ButtonBoardFloatEnabled ?? true,
                ToastMessageEnabled = e.ToastMessageEnabled ?? false,
                Priority = e.Priority ?? false,
                Privacy = e.Privacy ?? false,
                Volume = e.Volume,
                NumberOfAppearance = e.NumberOfAppearance == 0 ? _defaultAppearanceCount : e.NumberOfAppearance,
                AllowFloat = e.AllowFloat ?? true,
            }));
        }

        public async Task<bool> UpdateExtensionAsync(List<ExtensionInfo> extensions)
        {
            Dictionary<string, string> p = new Dictionary<string, string>
            {
                { "cmd", _command },
                { "action", _action },
                { "provider", _provider },
            };

            ExtensionInfoList data = new ExtensionInfoList();
            // The logged-in user's id is cast to uint for the list's UserId.
            data.UserId = (uint)_userInfoCacheService.Value.LoginInfo.UserId;
            data.Provider = _provider;

            // Items are added as the caller gives them, without the defaulting applied on load.
            foreach (ExtensionInfo e in extensions)
            {
                data.Extensions.Add(e);
            }

            try
            {
                // A non-success status and any exception both end in false; only exceptions are
                // logged.
                var result = await _protobufService.PutAsync<Result>(p, data, @"Error on saving extension");

                if (result.IsSuccessStatusCode)
                    return true;
            }
            catch (Exception ex)
            {
                _logService.Error(ex, "Failed to update extension");
            }
            return false;
        }
    }
}
