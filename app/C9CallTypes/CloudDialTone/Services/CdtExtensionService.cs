/*
 * Keeps the user's Cdt extensions in memory and exchanges extension and divert-status data with
 * the server through the protobuf REST service. Extension lists use cmd cdtUserExtensions and
 * divert statuses use cmd cdtExtension, both with action cdt. The Extensions cache is filled by
 * InitData or by a successful LoadExtensions and cleared by OnLogoff. The save and divert-status
 * methods leave it alone.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using C9CallTypes.CloudDialTone.Contracts.Services;
using DrariRia.Dto;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Components.Ringer;
using DrameNix.Common.Components.UserPreferences;
using Google.Protobuf;
using DrameNix.Common.Models;

namespace C9CallTypes.CloudDialTone.Services;

public class CdtExtensionService : ICdtExtensionService
{
    private readonly IProtobufService _protobufService;
    private readonly IUserInfoCacheService _userInfoCacheService;
    private readonly ISoundPlayer _soundPlayer;

    public CdtExtensionService(
        IProtobufService protobufService
        , IUserInfoCacheService userInfoCacheService
        , ISoundPlayer soundPlayer)
    {
        _protobufService = protobufService;
        _userInfoCacheService = userInfoCacheService;
        _soundPlayer = soundPlayer;
    }

    /// <summary>
    /// Cache shared by InitData, LoadExtensions and OnLogoff; it is null before either load path
    /// runs and again after logoff.
    /// </summary>
    public CdtUserExtensions Extensions { get; private set; }

    public void InitData(CdtUserExtensions data)
    {
        Extensions = data;
    }


    public void OnLogoff()
    {
        Extensions = null;
    }
    /// <summary>
    /// Fetches the extension set with a GET and, only on a success status, replaces the cache with
    /// the first element of response.Data. On failure the previous cache is kept, and the caller
    /// still gets the whole response to inspect.
    /// </summary>
    public async Task<StatusResponse<CdtUserExtensions>> LoadExtensions()
    {
        var uriParameters = new Dictionary<string, string>
        {
            ["cmd"] = "cdtUserExtensions",
            ["action"] = "cdt"
        };
        var response = await _protobufService.GetAsync<CdtUserExtensions>(
                uriParameters,
                errorMsgWhenFailDeserialize: "Error on Deserializing result from Cdt Extensions Rest Call")
            .ConfigureAwait(false);
        if (response.IsSuccessStatusCode)
        {
            Extensions = response.Data.First();
        }

        return response;
    }

    /// <summary>
    /// Sends one extension with PUT and validation turned on and reports only the success flag. The
    /// cached Extensions is not updated here, so a caller that needs the cache current must call
    /// LoadExtensions.
    /// </summary>
    public async Task<bool> SaveAsync(CdtUserExtension extension)
    {
        var uriParameters = new Dictionary<string, string>
        {
            ["cmd"] = "cdtUserExtensions",
            ["action"] = "cdt"
        };
        var response = await _protobufService.PutAsync<CdtUserExtension>(
            uriParameters,
            extension,
            errorMsgWhenFailDeserialize: "Error on saving Cdt Extensions",
            validate: true).ConfigureAwait(false);
        return response.IsSuccessStatusCode;
    }

    /// <summary>
    /// Posts the given statuses and returns the first element sent back, or null when the status is
    /// a failure or no data came back.
    /// </summary>
    public async Task<CdtUserExtensionDivertStatuses> LoadDivertStatuses(CdtUserExtensionDivertStatuses statuses)
    {
        var uriParameters = new Dictionary<string, string>
        {
            ["cmd"] = "cdtExtension",
            ["action"] = "cdt"
        };
        var response =
            await _protobufService.PostAsync<CdtUserExtensionDivertStatuses>(uriParameters, statuses, errorMsgWhenFailDeserialize: "Error on Deserializing result from Divert Statuses Rest Call").ConfigureAwait(false);
        if (response.IsSuccessStatusCode && response.Data != null)
        {
            return response.Data.FirstOrDefault();
        }

        return null;
    }

    /// <summary>
    /// Unlike SaveAsync, this PUT does not pass validate, and the result is reduced to the success
    /// flag.
    /// </summary>
    public async Task<bool> SaveDivertStatusesAsync(CdtUserExtensionDivertStatuses statuses)
    {
        var uriParameters = new Dictionary<string, string>
        {
            ["cmd"] = "cdtExtension",
            ["action"] = "cdt"
        };
        var response =
            await _protobufService.PutAsync<CdtUserExtensionDivertStatuses>(uriParameters, statuses, errorMsgWhenFailDeserialize: "Error on saving Cdt Extension Divert Statuses").ConfigureAwait(false);
        return response.IsSuccessStatusCode;
    }
}
