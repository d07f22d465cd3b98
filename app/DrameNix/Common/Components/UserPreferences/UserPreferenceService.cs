/*
 * Moves user preferences between the app and the server through the REST call service. A load asks
 * for the preference records and then the user's dial plan, and attaches the first dial plan to
 * the first record's Pbx section. Saves come in four forms: a full save or a partial one, each
 * either blocking or async. A full save serializes the whole model in camel case, while a partial
 * save sends the caller's json and path as given with partial set to true. Every save sends the
 * caller's current version and turns any thrown exception into a status-0 response holding the
 * exception message.
 */
using C9Logging.Contracts;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace DrameNix.Common.Components.UserPreferences;

public class UserPreferenceService : IUserPreferenceService
{
    private readonly ILogService _logService;
    private readonly IRestCallService _restCallService;

    public UserPreferenceService(ILogService logService, IRestCallService restCallService)
    {
        _logService = logService;
        _restCallService = restCallService;
    }

    /// <summary>
    /// Preferences are fetched first; on failure the dial plan is not requested and the failed
    /// result is returned as is.
    /// </summary>
    public async Task<StatusResponse<UserPref>> GetAsync(string userName, CancellationTokenSource cancellationTokenSource)
    {
        // The user name is not part of this preference request; only the dial-plan request below
        // carries it.
        var prefParameters = new Dictionary<string, string> { { "cmd", "V3UPrefs" }, { "action", "user" } };

        var response = await _restCallService.GetAsync<UserPref>(prefParameters, "Error on Deserializing result from UserPreference Get Rest call", cancellationTokenSource: cancellationTokenSource);

        if (response.Status != 200)
            return response;

        var dialPlanParameters = new Dictionary<string, string> { { "cmd", "dialPlan" }, { "username", userName } };

        var dialPlanResponse = await _restCallService.GetAsync<DialPlanInfo>(dialPlanParameters, "Error on Deserializing result from Dial Plan Get Rest call", cancellationTokenSource: cancellationTokenSource);

        // A failed dial-plan call does not fail the load; preferences are returned without it.
        if (dialPlanResponse.Status == 200)
        {
            // Only the first record of each response is used. For example, with two preference
            // records and one dial plan, only the first preference record gets the dial plan and
            // the second is returned without it.
            var userPref = response.Data?.FirstOrDefault();
            var dialPlanInfo = dialPlanResponse.Data?.FirstOrDefault();
            
            // Assumes the first record has non-null Data and Pbx when present; this runs before
            // the cache fills in defaults.
            if (dialPlanInfo != null && userPref != null)
                userPref.Data.Pbx.DialPlanInfo = dialPlanInfo;
            else if (dialPlanInfo == null)
                _logService.Info("User dial plan not available");
        }

        // The preference response object itself is returned, so the dial plan travels inside it,
        // and the caller always sees the preference call's status.
        return response;
    }

    /// <summary>
    /// Any exception becomes status 0 with the message, so callers see failure as a non-200 status,
    /// not a throw.
    /// </summary>
    public StatusResponse<VersionResponse> Post(UserPrefInfo data, int version)
    {
        try
        {
            // Serialization runs inside the try, so a model that fails to serialize also comes
            // back as status 0 rather than as a thrown exception.
            var userDataJson = SerializeDataForPost(data);

            // The whole model goes out as a single data field next to the version the caller last
            // held; the cache service then replaces its version with the one the server returns.
            var parameters = new Dictionary<string, string>
            {
                { "cmd", "V3UPrefs" },
                { "action", "user" },
                { "data", userDataJson },
                { "version", version.ToString() }
            };

            // The body is built by the supplied lambda, which ignores its argument and always
            // wraps this same parameter dictionary.
            return _restCallService.PutData<VersionResponse>(parameters, "Error on Deserializing result from preference Rest call.", true, null, _ => new FormUrlEncodedContentExtension(parameters));
        }
        catch (Exception e)
        {
            // The blocking form has no separate cancellation branch, so every exception here,
            // cancellation included, is logged as an error.
            _logService.Error(e, "Error when saving user preference");
            return new StatusResponse<VersionResponse>
            {
                Status = 0,
                StatusMsg = e.Message
            };
        }
    }

    public async Task<StatusResponse<VersionResponse>> PostAsync(UserPrefInfo data, int version, CancellationTokenSource cancellationTokenSource)
    {
        try
        {
            var userDataJson = SerializeDataForPost(data);

            var parameters = new Dictionary<string, string>
            {
                { "cmd", "V3UPrefs" },
                { "action", "user" },
                { "data", userDataJson },
                { "version", version.ToString() }
            };

            return await _restCallService.PutAsync<VersionResponse>(parameters, "Error on Deserializing result from preference Rest call.", true, null, cancellationTokenSource: cancellationTokenSource, encodeUrlContent: _ => new FormUrlEncodedContentExtension(parameters));
        }
        catch (TaskCanceledException e)
        {
            // Cancellation is logged only as a warning, but the caller gets the same status-0
            // shape as for any other failure, so the cache service counts it as a failed save and
            // keeps its old snapshot for a retry.
            _logService.Warn("User preference save cancelled");
            return new StatusResponse<VersionResponse>
            {
                Status = 0,
                StatusMsg = e.Message
            };

        }
        catch (Exception e)
        {
            _logService.Error(e, "Error when saving user preference");
            return new StatusResponse<VersionResponse>
            {
                Status = 0,
                StatusMsg = e.Message
            };
        }
    }

    /// <summary>
    /// Sends only the given json for the given path, marked partial, against the current version.
    /// </summary>
    public async Task<StatusResponse<VersionResponse>> PartialPostAsync(string json, string path, int version, CancellationTokenSource cancellationTokenSource)
    {
        try
        {
            // The json is placed in data exactly as the caller passed it, with no camel-case
            // conversion, so its field naming is left to the caller.
            var parameters = new Dictionary<string, string>
            {
                { "cmd", "V3UPrefs" },
                { "action", "user" },
                { "data", json },
                { "partial", "true" },
                { "version", version.ToString() },
                { "path", path }
            };

            return await _restCallService.PutAsync<VersionResponse>(parameters, "Error on Deserializing result from preference Rest call.", true, null, cancellationTokenSource: cancellationTokenSource, encodeUrlContent: _ => new FormUrlEncodedContentExtension(parameters));
        }
        catch (TaskCanceledException e)
        {
            _logService.Warn("User preference save cancelled");
            return new StatusResponse<VersionResponse>
            {
                Status = 0,
                StatusMsg = e.Message
            };

        }
        catch (Exception e)
        {
            _logService.Error(e, "Error when saving user preference");
            return new StatusResponse<VersionResponse>
            {
                Status = 0,
                StatusMsg = e.Message
            };
        }
    }

    /// <summary>
    /// This sends the same parameters as PartialPostAsync, but it blocks until the server answers
    /// and has no cancellation token.
    /// </summary>
    public StatusResponse<VersionResponse> PartialPost(string json, string path, int version)
    {
        try
        {
            var parameters = new Dictionary<string, string>
            {
                { "cmd", "V3UPrefs" },
                { "action", "user" },
                { "data", json },
                { "partial", "true" },
                { "version", version.ToString() },
                { "path", path }
            };

            return _restCallService.PutData<VersionResponse>(parameters, "Error on Deserializing result from preference Rest call.", true, null, _ => new FormUrlEncodedContentExtension(parameters));
        }
        catch (Exception e)
        {
            _logService.Error(e, "Error when saving user preference");
            return new StatusResponse<VersionResponse>
            {
                Status = 0,
                StatusMsg = e.Message
            };
        }
    }


    /// <summary>
    /// Names are sent in camel case, with dictionary keys also converted, which differs from the
    /// default naming used for the cache's own snapshots.
    /// </summary>
    private string SerializeDataForPost(UserPrefInfo data)
    {
        // The constructor arguments leave dictionary keys unchanged and override names set by
        // attributes, so a property such as VoiceDscp is sent as voiceDscp even when an explicit
        // name is declared on it.
        return JsonConvert.SerializeObject(data, new JsonSerializerSettings
        {
            ContractResolver = new DefaultContractResolver
            {
                NamingStrategy = new CamelCaseNamingStrategy(false, true)
            }
        });
    }
}
