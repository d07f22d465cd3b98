/*
 * Fetches and saves a user's CDT extensions and their divert statuses through protobuf REST calls,
 * and keeps the last loaded extensions in Extensions. InitData and LoadExtensions fill that cache,
 * OnLogoff clears it to null, and the save and divert methods leave it untouched. Every call sends
 * the same action query value, and the cmd value picks the resource: cdtUserExtensions for
 * extensions, cdtExtension for divert statuses.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DrariRia.Dto;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Components.Ringer;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Models;

namespace QuabeVia.Components.Cdt
{
    public class CdtExtensionService : ICdtExtensionService
    {
        private readonly IProtobufService _protobufService;
        private readonly IUserInfoCacheService _userInfoCacheService;
        private readonly ISoundPlayer _soundPlayer;

        public CdtExtensionService(IProtobufService protobufService, IUserInfoCacheService userInfoCacheService, ISoundPlayer soundPlayer)
        {
            _protobufService = protobufService;
            _userInfoCacheService = userInfoCacheService;
            _soundPlayer = soundPlayer;
        }

        /// <summary>
        /// Cached extensions for the current user. The value is null until InitData or a successful
        /// LoadExtensions sets it, and OnLogoff sets it back to null.
        /// </summary>
        public DrariRia.Dto.CdtUserExtensions Extensions { get; private set; }

        public void InitData(DrariRia.Dto.CdtUserExtensions data)
        {
            Extensions = data;
        }
        public void OnLogoff()
        {
            Extensions = null;
        }

        /// <summary>
        /// Sends a GET with the extensions query. On a success status, the first item of the
        /// returned data replaces Extensions. The whole response is returned in either case, so
        /// callers can check its status and data themselves. A failed status leaves the cache at
        /// its previous value.
        /// </summary>
        public async Task<StatusResponse<DrariRia.Dto.CdtUserExtensions>> LoadExtensions()
        {
            var queryParams = new Dictionary<string, string>
			{
				{ "cmd", "cdtUserExtensions" }, { "action", "cdt" }
			};

            var result = await _protobufService.GetAsync<DrariRia.Dto.CdtUserExtensions>(queryParams, "Error on Deserializing result from Cdt Extensions Rest Call");

            if (result.IsSuccessStatusCode)
            {
                Extensions = result.Data.First();
            }
            return result;
        }


        /// <summary>
        /// Writes one extension with PUT to the same cmd and action as LoadExtensions. It returns
        /// only whether the status was a success, and it does not refresh Extensions.
        /// </summary>
        public async Task<bool> SaveAsync(CdtUserExtension extension)
        {
            var queryParams = new Dictionary<string, string>
			{
				{ "cmd", "cdtUserExtensions" }, { "action", "cdt" }
			};

            var result = await _protobufService.PutAsync<CdtUserExtension>(queryParams, extension, "Error on saving Cdt Extensions");

            return result.IsSuccessStatusCode;
        }

        /// <summary>
        /// Posts the given statuses to the cdtExtension command and returns the first item in the
        /// reply. It returns null when the status is not a success, when the data is null, or when
        /// the data list is empty, because FirstOrDefault returns null on an empty list.
        /// </summary>
        public async Task<CdtUserExtensionDivertStatuses> LoadDivertStatuses(CdtUserExtensionDivertStatuses statuses)
        {
            var queryParams = new Dictionary<string, string>
            {
                { "cmd", "cdtExtension" }, { "action", "cdt" }
            };

            var result = await _protobufService.PostAsync<CdtUserExtensionDivertStatuses>(queryParams, statuses, "Error on Deserializing result from Divert Statuses Rest Call");

            if (result.IsSuccessStatusCode && result.Data != null)
            {
                return result.Data.FirstOrDefault();
            }
            else
                return null;
        }

        /// <summary>
        /// Uses the same query as LoadDivertStatuses but sends PUT instead of POST, and reduces the
        /// response to a success flag.
        /// </summary>
        public async Task<bool> SaveDivertStatusesAsync(CdtUserExtensionDivertStatuses statuses)
        {
            var queryParams = new Dictionary<string, string>
            {
                { "cmd", "cdtExtension" }, { "action", "cdt" }
            };

            var result = await _protobufService.PutAsync<CdtUserExtensionDivertStatuses>(queryParams, statuses, "Error on saving Cdt Extension Divert Statuses");

            return result.IsSuccessStatusCode;
        }
    }
}
