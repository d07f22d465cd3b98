/*
 * Declares a loader for each block of trader login data, from button board, preferences and user
 * info through broadcasts, pages, contacts, PBX and CDT extensions, SIP intercom data, user
 * buttons and pending connections to dynamic neighbors. Each async loader takes a loadLocal flag
 * and a CancellationTokenSource and returns a StatusResponse wrapping its DTO. Cached dynamic
 * intercom users are read and saved synchronously instead. Settable flags for cache login, the
 * previous failure code, cache errors and Symphony login sit beside the loaders.
 */
using DrariRia.Dto;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DynamicIntercom;
using DrameNix.Common.Models;
using DrameNix.Common.Models.Groups;
using QuabeVia.Components.DialBoard.Button;
using System.Threading;
using System.Threading.Tasks;
using DrameNix.Common.Neighbor;
using QuabeVia.Components.Neighbor;
using C9CallTypes.Intercom.Contracts.Services;
using C9CallTypes.Intercom.Contracts.Services.UserService;

namespace QuabeVia.Components.Authentication.LoginServices
{
    public interface ILoginDataManager
    {
        /// <summary>
        /// The type is fully qualified because, inside this namespace, a bare ButtonBoard would
        /// resolve to the QuabeVia.Components.ButtonBoard namespace before it reached the
        /// DrariRia.Dto type.
        /// </summary>
        Task<StatusResponse<DrariRia.Dto.ButtonBoard>> LoadButtonBoardDataAsync(bool loadLocal, CancellationTokenSource tokenSource);
        Task<StatusResponse<UserPref>> LoadUserPreferenceDataAsync(bool loadLocal, CancellationTokenSource tokenSource);
        Task<StatusResponse<UserInfo>> LoadUserInfoAsync(bool loadLocal, CancellationTokenSource tokenSource);
        Task<StatusResponse<BroadcastGroups>> LoadBroadcastGroupsAsync(bool loadLocal, CancellationTokenSource localCancellationTokenSource);
        Task<StatusResponse<UserPages>> LoadPageLayoutAsync(bool loadLocal, CancellationTokenSource tokenSource);
        Task<StatusResponse<BroadcastStream>> LoadBroadcastChannelsAsync(bool loadLocal, CancellationTokenSource tokenSource);
        Task<StatusResponse<ContactGetDto>> LoadDialToneContactAsync(bool loadLocal, CancellationTokenSource tokenSource);
        Task<StatusResponse<ExtensionInfoList>> LoadPbxExtensionAsync(bool loadLocal, CancellationTokenSource tokenSource);
        Task<StatusResponse<CdtUserExtensions>> LoadCdtExtensionAsync(bool loadLocal, CancellationTokenSource tokenSource);
        Task<StatusResponse<SipDynamicIntercomStaticButton>> LoadSipIcmButtonAsync(bool loadLocal, CancellationTokenSource tokenSource);
        Task<StatusResponse<SipDynamicIntercomDialPlanDto>> LoadSipIcmDialPlanAsync(bool loadLocal, CancellationTokenSource tokenSource);
        Task<StatusResponse<userButtonArrList>> LoadUserButtonsAsync(bool loadLocal, CancellationTokenSource tokenSource);
        Task<StatusResponse<FirmConnectionsWithGroups>> LoadPendingConnectionAsync(bool loadLocal, CancellationTokenSource tokenSource);
        /// <summary>
        /// Unlike the loaders, this is synchronous and takes no loadLocal flag or token.
        /// SaveCachedDynamicIntercomUsers writes back the same StatusResponse type that this method
        /// reads.
        /// </summary>
        StatusResponse<DynamicIntercomUserDto> LoadCachedDynamicIntercomUsers();
        void SaveCachedDynamicIntercomUsers(StatusResponse<DynamicIntercomUserDto> response);
        /// <summary>
        /// IsOutage judges a raw int status code, the same kind of value that
        /// PreviousFailureStatusCode holds.
        /// </summary>
        bool IsOutage(int statusCode);
        bool InitPath(string username);
        /// <summary>
        /// These settable flags are state on the manager instance, so a value set by one caller is
        /// what every later reader of that instance sees.
        /// </summary>
        bool ActivateCacheLogin { get; set; }
        int PreviousFailureStatusCode { get; set; }
        bool LoggedInWithCachedData { get; set; }
        bool LocalCacheDataError { get; set; }
        bool IsSymphonyLogin { get; set; }
        /// <summary>
        /// The two neighbor loaders call their flag loadLocalCache. It fills the same bool position
        /// that loadLocal fills in the other loaders.
        /// </summary>
        Task<StatusResponse<DynamicNeighborUserGroupDto>> LoadDynamicNeighborUserAsync(bool loadLocalCache, CancellationTokenSource localCancellationTokenSource);
        Task<StatusResponse<DynamicNeighbor>> LoadDynamicNeighborAsync(bool loadLocalCache, CancellationTokenSource localCancellationTokenSource);
    }
}
