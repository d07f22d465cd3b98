/*
 * Loads the data sets a user needs at login, either from backend calls or from encrypted per-user
 * files on disk. It validates each result and hands it to the matching in-memory service, and it
 * writes each fresh backend result back to disk so a later login can run from that copy. InitPath
 * must run first because it sets the directory and user name used by every file read, file write
 * and log line. Each Load method takes a flag that selects the source: true reads the local file,
 * false calls the backend. Malformed data raises LoginInvalidDataException. A failed file read or
 * parse raises FailToLoadLocalDataException. Other non-success responses are logged and returned
 * to the caller.
 */
using C9CallTypes.CloudDialTone.Contracts.Services;
using C9CallTypes.Intercom.Contracts.Services;
using C9CallTypes.Intercom.Contracts.Services.UserService;
using C9Logging.Contracts;
using DalbeDex.Common.Components.Services.DirectoryServices;
using DrariRia.Dto;
using DrameNix.Common.Components.Extension;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Crypto;
using DrameNix.Common.Models;
using DrameNix.Common.Models.Groups;
using DrameNix.Contracts.Pagination;
using QuabeVia.Components.Neighbor;
using Newtonsoft.Json;
using Prism.Mvvm;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DrameNix.Common.Community;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Neighbor;
using C9ButtonBoard.Contracts.Services;
using C9ButtonBoard.Contracts.Services.ButtonBoardConfiguration;

namespace QuabeVia.Components.Authentication.LoginServices
{
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Threading;
    using System.Threading.Tasks;
    using C9CallTypes.CloudDialTone.Contracts.Services;
    using C9CallTypes.Intercom.Contracts.Services;
    using C9CallTypes.Intercom.Contracts.Services.UserService;
    using C9Logging.Contracts;
    using DalbeDex.Common.Components.Services.DirectoryServices;
    using DrariRia.Dto;
    using DrameNix.Common.Components.Extension;
    using DrameNix.Common.Components.RestCall;
    using DrameNix.Common.Components.UserPreferences;
    using DrameNix.Common.Crypto;
    using DrameNix.Common.Models;
    using DrameNix.Common.Models.Groups;
    using DrameNix.Common.Neighbor;
    using DrameNix.Contracts.Pagination;
    using QuabeVia.Components.Neighbor;
    using Newtonsoft.Json;
    using Prism.Mvvm;
    using DrameNix.Common.Components.Gateway;
    using C9ButtonBoard.Contracts.Services.ButtonBoardConfiguration;

    /// <summary>
    /// Every public loader follows the same order: fetch or read, validate, initialize the target
    /// service, log, then save to disk only when the data came from the backend. A copy read from
    /// disk is therefore never written back.
    /// </summary>
    public class LoginDataManager : BindableBase, ILoginDataManager
    {
        /// <summary>
        /// Stored for callers. Nothing in this class reads it.
        /// </summary>
        public bool ActivateCacheLogin { get; set; }

        private readonly ILogService _logService;
        private readonly IUserInfoCacheService _userInfoCacheService;
        private readonly IRestCallService _restCallService;
        private readonly IProtobufService _protobufService;
        private readonly IUserPreferenceService _userPreferenceService;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly IButtonBoardPreferenceService _buttonBoardPreferenceService;
        private readonly IButtonBoardPreferenceCacheService _buttonBoardPreferenceCacheService;
        private readonly IPaginationService _paginationService;
        private readonly IContactsRepository _contactsRepository;
        private readonly IExtensionInfoCacheService _extensionInfoCacheService;
        private readonly ICdtExtensionService _cdtExtensionService;
        private readonly IDynamicIntercomService _dynamicIntercomService;
        private readonly IDynamicNeighborService _dynamicNeighborService;
        private readonly IButtonBoardService _buttonBoardService;
        /// <summary>
        /// Data directory and user name, both set by InitPath. Together they form the full path of
        /// each cached file.
        /// </summary>
        private string _path;
        private string _userName;
        /// <summary>
        /// HTTP statuses that IsOutage treats as the backend being unreachable: 404, 408, 502, 503
        /// and 504.
        /// </summary>
        private List<HttpStatusCode> _outageStatusCodes = new List<HttpStatusCode> { HttpStatusCode.NotFound, HttpStatusCode.RequestTimeout, HttpStatusCode.BadGateway, HttpStatusCode.ServiceUnavailable, HttpStatusCode.GatewayTimeout };

        public LoginDataManager(ILogService logService,
            IUserInfoCacheService userInfoCacheService,
            IRestCallService restCallService,
            IProtobufService protobufService,
            IUserPreferenceService userPreferenceService,
            IUserPreferenceCacheService userPreferenceCacheService,
            IButtonBoardPreferenceService buttonBoardPreferenceService,
            IButtonBoardPreferenceCacheService buttonBoardPreferenceCacheService,
            IPaginationService paginationService,
            IContactsRepository contactsRepository,
            IExtensionInfoCacheService extensionInfoCacheService,
            ICdtExtensionService cdtExtensionService,
            IDynamicIntercomService dynamicIntercomService,
            IDynamicNeighborService dynamicNeighborService,
            IButtonBoardService buttonBoardService)
        {
            // Every dependency is stored as given, with no null checks.
            this._logService = logService;
            this._userInfoCacheService = userInfoCacheService;
            this._restCallService = restCallService;
            this._protobufService = protobufService;
            this._userPreferenceService = userPreferenceService;
            this._userPreferenceCacheService = userPreferenceCacheService;
            this._buttonBoardPreferenceService = buttonBoardPreferenceService;
            this._buttonBoardPreferenceCacheService = buttonBoardPreferenceCacheService;
            this._paginationService = paginationService;
            this._contactsRepository = contactsRepository;
            this._extensionInfoCacheService = extensionInfoCacheService;
            this._cdtExtensionService = cdtExtensionService;
            this._dynamicIntercomService = dynamicIntercomService;
            this._dynamicNeighborService = dynamicNeighborService;
            this._buttonBoardService = buttonBoardService;
        }

        /// <summary>
        /// Backing field for LoggedInWithCachedData. Assigning through the property uses Prism's
        /// SetProperty, which raises PropertyChanged only when the value actually changes.
        /// </summary>
        private bool _loggedInWithCachedData;
        public bool LoggedInWithCachedData 
        {
            get => _loggedInWithCachedData;
            set => SetProperty(ref _loggedInWithCachedData, value);
        }

        /// <summary>
        /// Settable flag for callers. Nothing in this class reads or writes it.
        /// </summary>
        public bool LocalCacheDataError { get; set; }

        /// <inheritdoc/>
        public bool IsSymphonyLogin { get; set; }

        /// <inheritdoc/>
        public async Task<StatusResponse<DynamicNeighborUserGroupDto>> LoadDynamicNeighborUserAsync(bool loadLocalCache, CancellationTokenSource localCancellationTokenSource)
        {
            // A false flag calls the backend "groupUsers" command. Any other value decrypts and
            // parses the cached file, which throws FailToLoadLocalDataException if it cannot be
            // read.
            var users = loadLocalCache switch
            {
                false => await _restCallService.GetAsync<DynamicNeighborUserGroupDto>(
                               new Dictionary<string, string> { { "cmd", "groupUsers" } },
                               "Error while retrieving users from backend", cancellationTokenSource: localCancellationTokenSource),
                _ => Deserialize<DynamicNeighborUserGroupDto>(LoadData(TraderLoginData.NeighborUser))
            };
            // The empty check is off, so an empty group list is accepted. Only a null response
            // throws here.
            ValidateData(users, TraderLoginData.NeighborUser, false);
            if (users.IsSuccessStatusCode)
            {
                var usersList = users.Data.ToList();
                var neighborUsers = new Dictionary<string, DynamicNeighborUser>();
                foreach (var userGroup in usersList)
                {
                    // Groups with a null user list are skipped, not treated as an error.
                    if (userGroup.Users is null)
                    {
                        continue;
                    }
                    foreach (var dynamicNeighborUserDto in userGroup.Users)
                    {
                        // The logged-in user is left out of their own neighbor list. If the user
                        // cache has no value, the comparison is against null.
                        if (string.Equals(dynamicNeighborUserDto.UserName, _userInfoCacheService.Value?.UserName))
                        {
                            continue;
                        }
                        // A user who appears in several groups becomes one entry. For example,
                        // user "u1" in groups A and B yields a single neighbor whose GroupNames is
                        // {A, B}.
                        if (neighborUsers.TryGetValue(dynamicNeighborUserDto.UserName, out var user))
                        {
                            user.GroupNames.Add(userGroup.GroupName);
                            continue;
                        }
                        // The display name is first and last name joined by one space. Each new
                        // neighbor starts selectable with a one-group set.
                        neighborUsers.Add(dynamicNeighborUserDto.UserName, new DynamicNeighborUser()
                        {
                            Name = dynamicNeighborUserDto.FirstName + " " + dynamicNeighborUserDto.LastName,
                            UserName = dynamicNeighborUserDto.UserName,
                            IsSelectable = true,
                            NeighborId = dynamicNeighborUserDto.Id,
                            GroupNames =  new HashSet<string>() { userGroup.GroupName }
                        });
                    }
                }

                // The source flag is passed along so the neighbor service knows the list came from
                // the disk copy.
                _dynamicNeighborService.InitializeNeighborUsers(neighborUsers.Values.ToList(), loadLocalCache);

                LogSuccessMessage(TraderLoginData.NeighborUser);
                if (!loadLocalCache)
                {
                    SaveData(users, TraderLoginData.NeighborUser);
                }
            }
            else
            {
                LogError(users, TraderLoginData.NeighborUser);
            }

            return users;
        }

        /// <inheritdoc/>
        public async Task<StatusResponse<DynamicNeighbor>> LoadDynamicNeighborAsync(
            bool loadLocalCache, CancellationTokenSource localCancellationTokenSource)
        {
            // Same fetch-or-read pattern, using the "user"/"neighbors" backend query.
            var neighbors = loadLocalCache switch
            {
                false => await _restCallService.GetAsync<DynamicNeighbor>(
                               new Dictionary<string, string> { { "cmd", "user" }, { "action", "neighbors" } },
                               "Error while retrieving neighbors from backend", cancellationTokenSource: localCancellationTokenSource),
                _ => Deserialize<DynamicNeighbor>(LoadData(TraderLoginData.Neighbor))
            };
            ValidateData(neighbors, TraderLoginData.Neighbor, false);
            if (neighbors.IsSuccessStatusCode)
            {
                // The null-conditional means a response with null Data passes null to the neighbor
                // service instead of throwing.
                _dynamicNeighborService.InitializeNeighbors(neighbors.Data?.ToList(), loadLocalCache);
                LogSuccessMessage(TraderLoginData.Neighbor);
                if (!loadLocalCache)
                {
                    SaveData(neighbors, TraderLoginData.Neighbor);
                }
            }
            else
            {
                LogError(neighbors, TraderLoginData.Neighbor);
            }

            return neighbors;
        }

        /// <summary>
        /// Exposed for callers to record a status code. Nothing in this class reads or writes it.
        /// </summary>
        public int PreviousFailureStatusCode { get; set; }

        /// <inheritdoc/>
        public async Task<StatusResponse<SipDynamicIntercomStaticButton>> LoadSipIcmButtonAsync(
            bool loadLocal,
            CancellationTokenSource tokenSource)
        {
            // Fetches the SIP intercom button set with the "sipDialPlanAppearances"/"sip" query,
            // or reads it from the cached file.
            var response = loadLocal switch
            {
                false => await _restCallService.GetAsync<SipDynamicIntercomStaticButton>(
                    new Dictionary<string, string>
                    {
                        { "cmd", "sipDialPlanAppearances" }, { "action", "sip" },
                    },
                    "Error on Deserializing result from Sip Dynamic Buttons Rest Call",
                    cancellationTokenSource: tokenSource),
                _ => Deserialize<SipDynamicIntercomStaticButton>(LoadData(TraderLoginData.SipDynamicIntercom))
            };
            ValidateData(response, TraderLoginData.SipDynamicIntercom, false);
            if (response.IsSuccessStatusCode)
            {
                // The whole data collection is passed to the intercom service, not just its first
                // item.
                _dynamicIntercomService.InitData(response.Data);
                LogSuccessMessage(TraderLoginData.SipDynamicIntercom);
                if (!loadLocal)
                {
                    SaveData(response, TraderLoginData.SipDynamicIntercom);
                }
            }
            else
            {
                LogError(response, TraderLoginData.SipDynamicIntercom);
            }

            return response;
        }


        /// <summary>
        /// Loads the user's SIP intercom dial plan. The remote call is made without the
        /// cancellation token source.
        /// </summary>
        public async Task<StatusResponse<SipDynamicIntercomDialPlanDto>> LoadSipIcmDialPlanAsync(
            bool loadLocal,
            CancellationTokenSource tokenSource)
        {
            var response = loadLocal switch
            {
                false => await _restCallService.GetAsync<SipDynamicIntercomDialPlanDto>(
                    new Dictionary<string, string>
                    {
                        { "cmd", "GetUserSipDialPlan" }
                    },
                    "Error on Deserializing result from Sip Dynamic Intercom Dial Plan"),
                _ => Deserialize<SipDynamicIntercomDialPlanDto>(LoadData(TraderLoginData.SipDynamicIntercomDialPlan))

            };
            // With the empty check on, an empty or null-first-item list throws. That makes the
            // FirstOrDefault below non-null on the success path.
            ValidateData(response, TraderLoginData.SipDynamicIntercom, true);
            if (response.IsSuccessStatusCode)
            {
                _dynamicIntercomService.InitData(response.Data.FirstOrDefault());
                LogSuccessMessage(TraderLoginData.SipDynamicIntercomDialPlan);
                if (!loadLocal)
                {
                    SaveData(response, TraderLoginData.SipDynamicIntercomDialPlan);
                }
            }
            else
            {
                LogError(response, TraderLoginData.SipDynamicIntercomDialPlan);
            }

            return response;
        }

        /// <summary>
        /// Fetches the user's button list through the protobuf service. No in-memory service is
        /// initialized here, so the caller consumes the returned response.
        /// </summary>
        public async Task<StatusResponse<userButtonArrList>> LoadUserButtonsAsync(bool loadLocal,
            CancellationTokenSource tokenSource)
        {
            var response = loadLocal switch
            {
                false => await _protobufService.GetAsync<userButtonArrList>(
                    new Dictionary<string, string>
                    {
                        { "cmd", "V3Button" }, { "action", "user" }
                    },
                    null,
                    cancellationTokenSource: tokenSource),
                _ => Deserialize<userButtonArrList>(LoadData(TraderLoginData.UserButton))
            };
            // The empty check is on by default, so a list with no first item throws
            // LoginInvalidDataException.
            ValidateData(response, TraderLoginData.UserButton);

            if (response.IsSuccessStatusCode)
            {
                LogSuccessMessage(TraderLoginData.UserButton);
                if (!loadLocal)
                {
                    SaveData(response, TraderLoginData.UserButton);
                }
            }
            else
            {
                LogError(response, TraderLoginData.UserButton);
            }

            return response;
        }

        /// <summary>
        /// Compares the numeric status with each listed outage code. For example, 503 returns true
        /// and 500 returns false.
        /// </summary>
        public bool IsOutage(int statusCode)
        {
            return _outageStatusCodes.Any(o => (int)o == statusCode);
        }

        /// <inheritdoc/>
        public async Task<StatusResponse<CdtUserExtensions>> LoadCdtExtensionAsync(bool loadLocal,
            CancellationTokenSource tokenSource)
        {
            // Loads the cloud dial tone extensions through the protobuf service or from the cached
            // file.
            var response = loadLocal switch
            {
                false => await _protobufService.GetAsync<CdtUserExtensions>(
                    new Dictionary<string, string>
                    {
                        { "cmd", "cdtUserExtensions" }, { "action", "cdt" }
                    },
                    "Error on Deserializing result from Cdt Extensions Rest Call",
                    cancellationTokenSource: tokenSource),
                _ => Deserialize<CdtUserExtensions>(LoadData(TraderLoginData.CdtExtension))
            };
            ValidateData(response, TraderLoginData.CdtExtension);
            if (response.IsSuccessStatusCode)
            {
                // First() cannot fail here, because the default empty check above already rejected
                // an empty list.
                _cdtExtensionService.InitData(response.Data.First());
                LogSuccessMessage(TraderLoginData.CdtExtension);
                if (!loadLocal)
                {
                    SaveData(response, TraderLoginData.CdtExtension);
                }
            }
            else
            {
                LogError(response, TraderLoginData.CdtExtension);
            }

            return response;
        }

        /// <inheritdoc/>
        public async Task<StatusResponse<ExtensionInfoList>> LoadPbxExtensionAsync(
            bool loadLocal,
            CancellationTokenSource tokenSource)
        {
            // The "provider" parameter depends on the PBX provider in the preference cache, so on
            // the remote path LoadUserPreferenceDataAsync must already have filled that cache. The
            // local path does not read it.
            var response = loadLocal switch
            {
                false => await _protobufService.GetAsync<ExtensionInfoList>(
                    new Dictionary<string, string>
                    {
                        { "cmd", "V3LineExtensions" }, { "action", "pbx" },
                        { "provider", _userPreferenceCacheService.Pbx.Provider == "CiscoCallManager" ? "cisco" : "pbx" }
                    },
                    "Error on Deserializing result from Contact Rest Call",
                    cancellationTokenSource: tokenSource),
                _ => Deserialize<ExtensionInfoList>(LoadData(TraderLoginData.PbxExtension))
            };
            ValidateData(response, TraderLoginData.PbxExtension);
            if (response.IsSuccessStatusCode)
            {
                // Only the first extension list goes to the extension cache. Non-emptiness is
                // guaranteed by the validation above.
                _extensionInfoCacheService.InitData(response.Data.First());
                LogSuccessMessage(TraderLoginData.PbxExtension);
                if (!loadLocal)
                {
                    SaveData(response, TraderLoginData.PbxExtension);
                }
            }
            else
            {
                LogError(response, TraderLoginData.PbxExtension);
            }

            return response;
        }

        /// <inheritdoc />
        public bool InitPath(string username)
        {
            // The user name is stored before anything that can fail, so it stays set even when
            // this returns false.
            try
            {
                _userName = username;
                // All users share one data directory under the local application data folder.
                // GetFileName keeps their files apart by user name.
                _path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"Dalmemex_Technologies\QuabeVia\data");
                if (!Directory.Exists(_path))
                {
                    // CreateDirectory also creates any missing parent folders. Any exception on
                    // this path makes the method return false instead of throwing.
                    Directory.CreateDirectory(_path);
                }

                return true;
            }
            catch (Exception) { return false; }
        }

        /// <inheritdoc/>
        public async Task<StatusResponse<ContactGetDto>> LoadDialToneContactAsync(bool loadLocal, 
            CancellationTokenSource tokenSource)
        {
            // The response is built by hand because the remote call returns a bare list. The saved
            // file then has the same StatusResponse shape that the local path parses back.
            var response = new StatusResponse<ContactGetDto>(); 
            List<ContactGetDto> contacts;
            if (!loadLocal)
            {
                // Only the token is taken from the source, so the remote path needs a non-null
                // token source.
                contacts = await _restCallService.GetContacts(tokenSource.Token);
            }
            else
            {
                var result = Deserialize<ContactGetDto>(LoadData(TraderLoginData.DialToneContacts));
                contacts = result?.Data.ToList();
            }

            // Unlike the other loaders, a null contact list does not throw. It returns a failed
            // response with an empty array and logs the error.
            if (contacts is null)
            {
                response.IsSuccessStatusCode = false;
                response.Data = Array.Empty<ContactGetDto>();
                LogError(response, TraderLoginData.DialToneContacts);
                return response;
            }
            // The list goes to the enumerable overload of ValidateData, with the empty check off,
            // so an empty contact list is accepted.
            ValidateData(contacts, TraderLoginData.DialToneContacts, false);
            response.IsSuccessStatusCode = true;
            response.Data = contacts;

            // Each DTO is converted to contact info for the repository. The button board is then
            // refreshed from the repository's contents, so the repository must be filled first.
            _contactsRepository.InitData(contacts.Select(ContactGetDto.AsContactInfo));
            _buttonBoardService.RefreshPbx(_contactsRepository.Contacts.ToList(), null);
            LogSuccessMessage(TraderLoginData.DialToneContacts, $"{contacts.Count} contacts loaded");
            if (!loadLocal)
            {
                SaveData(response, TraderLoginData.DialToneContacts);
            }

            return response;
        }

        /// <summary>
        /// Loads setup data for the user with the "traderSetupData" command, or reads it from the
        /// cached file.
        /// </summary>
        public async Task<StatusResponse<UserInfo>> LoadUserInfoAsync(bool loadLocal, 
            CancellationTokenSource tokenSource)
        {
            var response = loadLocal switch
            {
                false => await _restCallService.GetAsync<UserInfo>(
                    new Dictionary<string, string>
                    {
                        { "cmd", "traderSetupData" }
                    },
                    null,
                    cancellationTokenSource: tokenSource),
                _ => Deserialize<UserInfo>(LoadData(TraderLoginData.UserInfo))
            };

            // The checks below run before the status check and before saving, so malformed user
            // info throws and is never written to disk.
            var info = response.Data?.FirstOrDefault();
            if (info == null)
            {
                throw new LoginInvalidDataException("Server error. Please contact support.");
            }

            // The session id must split into at least three parts on '-'. For example, "a-b-c"
            // passes, while "a-b" or an empty id throws.
            var sessionArr = info.SessionId?.Split('-');
            if (string.IsNullOrEmpty(info.SessionId) || sessionArr.Length < 3)
            {
                throw new LoginInvalidDataException("Server returned an invalid sessionId");
            }

            if (info.LoginInfo == null)
            {
                throw new LoginInvalidDataException("Server returned invalid login info");
            }

            if (response.IsSuccessStatusCode)
            {
                LogSuccessMessage(TraderLoginData.UserInfo);
                if (!loadLocal)
                {
                    SaveData(response, TraderLoginData.UserInfo);
                }
            }
            else
            {
                LogError(response, TraderLoginData.UserInfo);
            }

            return response;
        }

        /// <summary>
        /// Loads broadcast groups through the protobuf service, or reads them from the cached file.
        /// </summary>
        public async Task<StatusResponse<BroadcastGroups>> LoadBroadcastGroupsAsync(bool loadLocal,
            CancellationTokenSource localCancellationTokenSource)
        {
            var resultObject = loadLocal switch
            {
                false => await _protobufService.GetAsync<BroadcastGroups>(
                    new Dictionary<string, string>
                    {
                        { "action", "user" }, { "cmd", "broadcastGroups" },
                    },
                    null,
                    cancellationTokenSource: localCancellationTokenSource),
                _ => Deserialize<BroadcastGroups>(LoadData(TraderLoginData.BroadcastChannel))
            };

            ValidateData(resultObject, TraderLoginData.UserPage, false);
            if (resultObject.IsSuccessStatusCode)
            {
                LogSuccessMessage(TraderLoginData.BroadcastChannel);
                // Only the first group set, or null when Data is empty, is stored on the
                // preference cache. Any earlier value is replaced.
                _userPreferenceCacheService.Gbtn = resultObject.Data?.FirstOrDefault();
                if (!loadLocal)
                {
                    SaveData(resultObject, TraderLoginData.BroadcastChannel);
                }
            }
            else
            {
                LogError(resultObject, TraderLoginData.BroadcastChannel);
            }

            return resultObject;
        }

        /// <summary>
        /// Loads the user's page layout through the protobuf service, or reads it from the cached
        /// file.
        /// </summary>
        public async Task<StatusResponse<UserPages>> LoadPageLayoutAsync(bool loadLocal, 
            CancellationTokenSource tokenSource)
        {
            var response = loadLocal switch
            {
                false => await _protobufService.GetAsync<UserPages>(
                    new Dictionary<string, string>
                    {
                        { "cmd", "pages" }, { "action", "user" }
                    },
                    "Error on Deserializing result from UserPages Rest Call",
                    cancellationTokenSource: tokenSource),
                _ => Deserialize<UserPages>(LoadData(TraderLoginData.UserPage))
            };
            ValidateData(response, TraderLoginData.UserPage);

            if (response.IsSuccessStatusCode)
            {
                LogSuccessMessage(TraderLoginData.UserPage);
                // The pagination service gets the first page set. The default empty check above
                // guarantees one exists.
                _paginationService.InitData(response.Data.First());
                if (!loadLocal)
                {
                    SaveData(response, TraderLoginData.UserPage);
                }
            }
            else
            {
                LogError(response, TraderLoginData.UserPage);
            }

            return response;
        }

        /// <summary>
        /// Fetches the button board from the preference service, or reads it from the cached file.
        /// </summary>
        public async Task<StatusResponse<ButtonBoard>> LoadButtonBoardDataAsync(bool loadLocal, 
            CancellationTokenSource tokenSource)
        {
            var response = loadLocal switch
            {
                false => await _buttonBoardPreferenceService.GetAsync(tokenSource),
                _ => Deserialize<ButtonBoard>(LoadData(TraderLoginData.ButtonBoard))
            };
            ValidateData(response, TraderLoginData.ButtonBoard, false);
            if (response.IsSuccessStatusCode)
            {
                LogSuccessMessage(TraderLoginData.ButtonBoard);
                // ValidateData runs without the empty check, so an empty or null data list
                // passes null to the cache, as the 404 branch does.
                _buttonBoardPreferenceCacheService.InitData(response.Data?.FirstOrDefault());
                if (!loadLocal)
                {
                    SaveData(response, TraderLoginData.ButtonBoard);
                }
            }
            else if (response.Status == 404)
            {
                // A 404 means the user has no button board. It is logged as info, not as an error,
                // and the cache is cleared.
                _logService.Info($"{TraderLoginData.ButtonBoard} not found for user {_userName}");
                _buttonBoardPreferenceCacheService.InitData(null);
                if (!loadLocal)
                {
                    // The 404 response is saved as well, so a later cached login reproduces the
                    // "no board" state instead of failing to find a file.
                    SaveData(response, TraderLoginData.ButtonBoard);
                }
            }
            else
            {
                LogError(response, TraderLoginData.ButtonBoard);
            }

            return response;
        }

        /// <inheritdoc/>
        public async Task<StatusResponse<FirmConnectionsWithGroups>> LoadPendingConnectionAsync(bool loadLocal,
            CancellationTokenSource tokenSource)
        {
            // Asks for pending connections limited to the listed call types.
            var request = new Dictionary<string, string>
                {
                { "cmd", "getPendingConnections" },
                { "requestedcalltypes", "sVC,sPK,iCM,hoot,tv" },
                };
            // The remote call is made without the cancellation token source.
            var response = loadLocal switch
            {
                false => await _restCallService.GetAsync<FirmConnectionsWithGroups>(
                    request,
                    "failed to retrieve the pending buttons"),
                _ => Deserialize<FirmConnectionsWithGroups>(LoadData(TraderLoginData.PendingConnection))
            };
            ValidateData(response, TraderLoginData.PendingConnection, false);
            if (response.IsSuccessStatusCode)
            {
                LogSuccessMessage(TraderLoginData.PendingConnection);
                if (!loadLocal)
                {
                    SaveData(response, TraderLoginData.PendingConnection);
                }
                // The success path returns early, and the failure path logs before returning. Both
                // return the same response object.
                return response;
            }
            LogError(response, TraderLoginData.PendingConnection);
            return response;
        }

        /// <inheritdoc/>
        public async Task<StatusResponse<BroadcastStream>> LoadBroadcastChannelsAsync(bool loadLocal,
            CancellationTokenSource tokenSource)
        {
            // Loads broadcast streams with the "stream"/"user" query. No in-memory service is
            // initialized, and the remote call is made without the token source.
            var request = new Dictionary<string, string>
                {
                    { "cmd", "stream" }, { "action", "user" }
                };
            var response = loadLocal switch
            {
                false => await _restCallService.GetAsync<BroadcastStream>(
                    request,
                    "Error on Deserializing result from Broadcast Rest call"),
                _ => Deserialize<BroadcastStream>(LoadData(TraderLoginData.Broadcast))
            };
            ValidateData(response, TraderLoginData.Broadcast, false);
            if (response.IsSuccessStatusCode)
            {
                LogSuccessMessage(TraderLoginData.Broadcast);
                if (!loadLocal)
                {
                    SaveData(response, TraderLoginData.Broadcast);
                }
            }
            else
            {
                LogError(response, TraderLoginData.Broadcast);
            }

            return response;
        }

        /// <summary>
        /// Reads the user name stored by InitPath, so InitPath must run before this loader.
        /// </summary>
        public async Task<StatusResponse<UserPref>> LoadUserPreferenceDataAsync(bool loadLocal, 
            CancellationTokenSource tokenSource)
        {
            var response = loadLocal switch
            {
                false => 
                    await _userPreferenceService.GetAsync(_userName, tokenSource),
                _ =>
                    Deserialize<UserPref>(LoadData(TraderLoginData.UserPref))
            };
            ValidateData(response, TraderLoginData.UserPref);
            if (response.IsSuccessStatusCode)
            {
                LogSuccessMessage(TraderLoginData.UserPref);
                // The first preference record initializes the preference cache.
                // LoadPbxExtensionAsync later reads the PBX provider from that cache.
                _userPreferenceCacheService.InitData(response.Data.First());
                if (!loadLocal)
                {
                    SaveData(response, TraderLoginData.UserPref);
                }
            }
            else
            {
                LogError(response, TraderLoginData.UserPref);
            }

            return response;
        }

        /// <summary>
        /// Reads dynamic intercom users only from disk. It throws if the file is missing, cannot be
        /// parsed, or holds no first item, and otherwise logs success without checking the status
        /// flag.
        /// </summary>
        public StatusResponse<DynamicIntercomUserDto> LoadCachedDynamicIntercomUsers()
        {
            var localResponse = Deserialize<DynamicIntercomUserDto>(LoadData(TraderLoginData.DynamicIntercomUsers));
            ValidateData(localResponse, TraderLoginData.DynamicIntercomUsers);
            LogSuccessMessage(TraderLoginData.DynamicIntercomUsers);
            return localResponse;
        }

        /// <summary>
        /// Writes a response fetched elsewhere to the cache file, but only when it succeeded. A
        /// failed response is logged and leaves the existing file untouched.
        /// </summary>
        public void SaveCachedDynamicIntercomUsers(StatusResponse<DynamicIntercomUserDto> response)
        {
            if (response.IsSuccessStatusCode)
            {
                SaveData(response, TraderLoginData.DynamicIntercomUsers);
            }
            else
            {
                LogError(response, TraderLoginData.DynamicIntercomUsers);
            }
        }

        /// <summary>
        /// Reads the per-user file and decrypts it with Encryption.DecryptBase64String. A missing
        /// file, a decryption error, or a null path before InitPath is logged and rethrown as
        /// FailToLoadLocalDataException.
        /// </summary>
        private string LoadData(TraderLoginData traderLoginData)
        {
            try
            {
                var loginLocalDataStr = File.ReadAllText(Path.Combine(_path, GetFileName(traderLoginData)));
                return Encryption.DecryptBase64String(loginLocalDataStr, $"At LoginDataManager loading {traderLoginData}");
            }
            catch (Exception ex)
            {
                _logService.Error(ex);
                throw new FailToLoadLocalDataException($"Failed to allocate local data", ex);
            }
        }

        /// <summary>
        /// Parses the decrypted text as StatusResponse&lt;T&gt; with the deserializer settings from
        /// RestCallService. Any parse exception is logged and wrapped in
        /// FailToLoadLocalDataException.
        /// </summary>
        internal StatusResponse<T> Deserialize<T>(string data)
        {
            try
            {
                return JsonConvert.DeserializeObject<StatusResponse<T>>(data, RestCallService.DefaultResultDeserializationSettings);
            }
            catch (Exception ex)
            {
                _logService.Error(ex);
                throw new FailToLoadLocalDataException("Failed to parse data", ex);
            }
        }

        /// <summary>
        /// Serializes the whole response, status fields included, so Deserialize can read it back
        /// as StatusResponse&lt;T&gt;.
        /// </summary>
        private void SaveData(object data, TraderLoginData traderLoginData)
        {
            // Serialization and encryption run outside the try, so their exceptions reach the
            // caller. Only a failed file write is downgraded to a warning.
            var saveData = Encryption.ToBase64String(JsonConvert.SerializeObject(data), $"At LoginDataManager saving {traderLoginData}");
            try
            {
                File.WriteAllText(Path.Combine(_path, GetFileName(traderLoginData)), saveData);
            }
            catch (Exception ex)
            {
                _logService.Warn($"It was not possible to write to path {_path}, message: {ex.Message}");
            }
        }

        /// <summary>
        /// Builds the file name from the user name and the data kind. For example, user "u1" with
        /// NeighborUser gives "u1_NeighborUser.txt".
        /// </summary>
        private string GetFileName(TraderLoginData traderLoginData) => $"{_userName}_{traderLoginData.ToString()}.txt";

        /// <summary>
        /// The optional message is appended after the fixed text. A null message appends nothing.
        /// </summary>
        private void LogSuccessMessage(TraderLoginData traderLoginData, string additionalMessage = null)
        {
            _logService.Info($"{traderLoginData} download task for user {_userName} completed. {additionalMessage ?? string.Empty}");
        }

        /// <summary>
        /// Logs the response's status message at Info level and does not throw.
        /// </summary>
        private void LogError<T>(StatusResponse<T> response, TraderLoginData traderLoginData)
        {
            _logService.Info($"{traderLoginData} download task for user {_userName} errored with exceptions {response.StatusMsg}");
        }

        /// <summary>
        /// The non-null response check always applies. With checkDataEmpty set, a null Data, an
        /// empty list or a null first item also throws. For example, [] throws and [x] passes.
        /// </summary>
        private static void ValidateData<T>(StatusResponse<T> response, TraderLoginData traderLoginData, bool checkDataEmpty = true) where T : class
        {
            if (response is null || (checkDataEmpty && response?.Data?.FirstOrDefault() is null))
            {
                throw new LoginInvalidDataException($"During {traderLoginData}, data received is in invalid format");
            }
        }

        /// <summary>
        /// The overload for bare collections such as the contact list. Unlike the StatusResponse
        /// overload, it checks only that a first element exists, so a null first element still
        /// counts as present.
        /// </summary>
        private static void ValidateData<T>(T response, TraderLoginData traderLoginData, bool checkDataEmpty = true) where T : IEnumerable
        {
            if (response is null)
            {
                throw new LoginInvalidDataException($"During {traderLoginData}, data received is in invalid format");
            }

            if (!checkDataEmpty)
            {
                return;
            }

            // Only the first element is requested, so a large or lazy collection is not fully
            // walked. The enumerator is disposed when it supports IDisposable.
            var enumerator = response.GetEnumerator();
            try
            {
                if (enumerator.MoveNext())
                {
                    return;
                }
            }
            finally
            {
                (enumerator as IDisposable)?.Dispose();
            }

            throw new LoginInvalidDataException($"During {traderLoginData}, data received is empty");
        }
    }
}
