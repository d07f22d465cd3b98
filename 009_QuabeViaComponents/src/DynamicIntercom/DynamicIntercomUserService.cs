/*
 * Keeps an in-memory directory of dynamic intercom users and answers lookups and name searches
 * from it. The directory is loaded from a local cache when user preferences load, and refreshed
 * over REST after login at most every 30 minutes. Live user statuses come from the gateway: each
 * request carries a fresh GUID reference, and a temporary UsersStatus handler completes a
 * TaskCompletionSource when the matching reply arrives, with callers waiting at most 60 seconds.
 * Group calls use those statuses to pick reachable users, while a lone SIP user is resolved by
 * dial plan and routed to SIP intercom. The expected call order is OnLoadUserPrefs, then
 * OnLoginCompleted, with OnLogOff clearing the directory and its refresh state.
 */
using MineTra.Contracts.Gateway;
using MineTra.Contracts.Gateway.Models;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.CallHistory;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DynamicIntercom;
using DrameNix.Common.Events;
using DrameNix.Common.Extensions;
using DrameNix.Common.Models;
using DrameNix.Contracts;
using QuabeVia.Components.Authentication.LoginServices;
using QuabeVia.Components.CallHistory;
using QuabeVia.Components.DialBoard.Button;
using C9ButtonBoard.Contracts;
using C9ButtonBoard.Contracts.Services;
using Newtonsoft.Json;
using Prism;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using DynamicIntercomUser = DrameNix.Common.DynamicIntercom.DynamicIntercomUser;
using MineTra.Contracts;
using C9Logging.Contracts;
using C9CallTypes.Intercom.Contracts.Services;
using IDynamicIntercomService = QuabeVia.Components.DialBoard.Button.IDynamicIntercomService;
using C9CallTypes.Intercom.Contracts.Services.UserService;

namespace QuabeVia.Components.DynamicIntercom
{
    /// <summary>
    /// Derives from BindableBase so that setting DynamicIntercomEnabled raises a change
    /// notification through SetProperty.
    /// </summary>
    public class DynamicIntercomUserService : BindableBase, IDynamicIntercomUserService
    {
        private readonly ILogService _logService;
        private readonly ITaskFactory _taskFactory;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly IUserInfoCacheService _userInfoCacheService;
        private readonly IRestCallService _restCallService;
        private readonly IButtonBoardService _buttonBoardService;
        private readonly IDynamicIntercomService _dynamicIntercomService;
        private readonly IButtonStore _buttonStore;
        private readonly INotificationService _notificationService;
        private readonly IEventAggregator _eventAggregator;
        private readonly IAudioDeviceManager _audioDeviceManager;
        private readonly ILoginDataManager _loginDataManager;
        private readonly IDynamicIntercomRecentsService _dynamicIntercomRecentsService;
        private readonly IGatewayService _gatewayService;

        /// <summary>
        /// Limit applied by Search after sorting by full name.
        /// </summary>
        private const int MAX_SEARCH_RESULTS = 20;
        /// <summary>
        /// Minimum age of the directory before GetDynamicIntercomUsers fetches it again.
        /// </summary>
        private const int GET_USERS_REFRESH_TIME_MINS = 30;
        /// <summary>
        /// Threshold used by IsUserOnSupportedVersion, compared as a System.Version so each dotted
        /// part is compared numerically.
        /// </summary>
        private const string MIN_TRADER_VERSION_FOR_REMOVING_USERS_FROM_GROUP_DICM = "3.18.0.0";

        private bool _dynamicIntercomEnabled;
        /// <summary>
        /// MinValue means the directory was never refreshed, so the first GetDynamicIntercomUsers
        /// after construction or log-off passes the age check unless cached mode is on.
        /// </summary>
        private DateTime _allUsersLastRefreshed;
        /// <summary>
        /// Status code of the last user-list response, returned by
        /// GetDynamicIntercomRequestStatusCode and reset to 0 on log-off.
        /// </summary>
        private int _allUsersLastRefreshedStatusCode;
        /// <summary>
        /// When true, GetDynamicIntercomUsers never fetches and UpdateUserCache does not write back
        /// to the local cache; only OnLoadUserPrefs sets it, and OnLogOff leaves it unchanged.
        /// </summary>
        private bool _usingCachedUsers;

        public bool IsDirectoryFromButtonBoard { get; set; }
        /// <summary>
        /// Directory read by every lookup and by Search; UpdateUserCache replaces it wholesale, and
        /// OnGroupDynamicIntercomCall adds or removes single users.
        /// </summary>
        private IList<DynamicIntercomUser> _allUsers;

        public DynamicIntercomUserService(
            ILogService logService,
            ITaskFactory taskFactory,
            IUserPreferenceCacheService userPreferenceCacheService,
            IUserInfoCacheService userInfoCacheService,
            IRestCallService restCallService,
            IButtonBoardService buttonBoardService,
            IDynamicIntercomService dynamicIntercomService,
            IButtonStore buttonStore,
            INotificationService notificationService,
            IEventAggregator eventAggregator,
            IAudioDeviceManager audioDeviceManager,
            ILoginDataManager loginDataManager,
            IDynamicIntercomRecentsService dynamicIntercomRecentsService,
            IGatewayService gatewayService)
        {
            _logService = logService;
            _userInfoCacheService = userInfoCacheService;
            _buttonBoardService = buttonBoardService;
            _dynamicIntercomService = dynamicIntercomService;
            _buttonStore = buttonStore;
            _notificationService = notificationService;
            _taskFactory = taskFactory;
            _userPreferenceCacheService = userPreferenceCacheService;
            _restCallService = restCallService;
            _eventAggregator = eventAggregator;
            _audioDeviceManager = audioDeviceManager;
            _loginDataManager = loginDataManager;
            _dynamicIntercomRecentsService = dynamicIntercomRecentsService;
            _gatewayService = gatewayService;

            _allUsers = new List<DynamicIntercomUser>();
            _allUsersLastRefreshed = DateTime.MinValue;

            // Lets a call-history view turn an entry into an intercom button through
            // AddHistoryEntryAsButton.
            AddRecentAsIntercomCommand = new DelegateCommand<ICallHistoryEntry>(AddHistoryEntryAsButton);
        }

        public ICommand AddRecentAsIntercomCommand { get; }

        #region LifeCycle
        /// <summary>
        /// The feature is enabled only for the two trader application types, and only when the
        /// user's read-only settings allow it; nothing is loaded otherwise.
        /// </summary>
        public void OnLoadUserPrefs(bool loadLocalData)
        {
            DynamicIntercomEnabled = (_userPreferenceCacheService.ApplicationType == ApplicationType.TraderFullscreen ||
                _userPreferenceCacheService.ApplicationType == ApplicationType.TraderWindowed)
                && _userInfoCacheService.Value.ReadOnlySettings.DynamicIntercomEnabled;

            if (DynamicIntercomEnabled)
            {
                try
                {
                    _usingCachedUsers = loadLocalData;
                    var status = _loginDataManager.LoadCachedDynamicIntercomUsers();

                    // With loadLocalData true, the cached list is stamped as refreshed now.
                    // Otherwise default(DateTime) keeps it stale so the fetch after login replaces
                    // it, and because _usingCachedUsers is false, UpdateUserCache also saves the
                    // loaded response back to the local cache.
                    UpdateUserCache(status, loadLocalData ? DateTime.Now : default);
                }
                catch (FailToLoadLocalDataException ex)
                {
                    _logService.Error(ex, "Failed to load cached dynamic intercom users on startup");
                    // After a failed local load the feature stays on only when live data will be
                    // fetched later; in local-data mode it is switched off.
                    DynamicIntercomEnabled = !loadLocalData;

                    // For the windowed trader in local-data mode, the exception reaches the caller
                    // after DynamicIntercomEnabled has already been set to false.
                    if (_userPreferenceCacheService.ApplicationType == ApplicationType.TraderWindowed && loadLocalData)
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Both services get OnLogin before the refresh starts. GetDynamicIntercomUsers is not
        /// awaited, so this returns before the new list arrives.
        /// </summary>
        public void OnLoginCompleted()
        {
            if (DynamicIntercomEnabled)
            {
                _dynamicIntercomService.OnLogin();
                _dynamicIntercomRecentsService.OnLogin();
                GetDynamicIntercomUsers();
            }
        }

        /// <summary>
        /// Runs whatever DynamicIntercomEnabled is, and clears the directory and refresh stamp so
        /// the next login fetches again.
        /// </summary>
        public void OnLogOff()
        {
            _allUsers = new List<DynamicIntercomUser>();
            _allUsersLastRefreshed = DateTime.MinValue;
            _allUsersLastRefreshedStatusCode = 0;
            _dynamicIntercomRecentsService.OnLogOff();
            _dynamicIntercomService.OnLogOff();
        }

        #endregion LifeCycle

        public bool DynamicIntercomEnabled
        {
            get => _dynamicIntercomEnabled;
            set => SetProperty(ref _dynamicIntercomEnabled, value);
        }

        /// <summary>
        /// SIP users are never queried. Users whose status changed within the last 5 seconds are
        /// skipped; for example, one updated 3 s ago is skipped and one updated 6 s ago is queried
        /// again. The rest are set to Pending before the query starts, and cancellation is checked
        /// only on entry.
        /// </summary>
        public async Task AssignUserStatuses(IList<IDynamicIntercomUser> filteredUsers, CancellationTokenSource cancellationTokenSource = null)
        {
            try
            {
                if (cancellationTokenSource?.IsCancellationRequested ?? false)
                {
                    return;
                }

                var users = new List<IDynamicIntercomUserStatus>();
                foreach (var user in filteredUsers.Where(f => !f.IsSipDynamicUser))
                {
                    if (user.StatusUpdatedTime.HasValue && (DateTime.Now - user.StatusUpdatedTime.Value <= TimeSpan.FromSeconds(5)))
                    {
                        continue;
                    }

                    user.Status = DynamicIntercomUserStatus.Pending;
                    users.Add(user);
                }
                await AssignStatus(users, cancellationTokenSource);
            }
            catch (AggregateException ex)
            {
                // Cancellations inside the aggregate are expected and ignored; any other inner
                // error is logged and not rethrown.
                foreach (var e in ex.Flatten().InnerExceptions)
                {
                    if(!(e is TaskCanceledException))
                    {
                        _logService.Error(e, "Error retrieving Adhoc Intercom User Status code from GetDynamicIntercomUsersStatuses, message=" + e.Message);
                    }
                }
            }
            catch (TaskCanceledException)
            {
            }
        }

        public bool IsUserOnSupportedVersion(string userVersion)
        {
            if (string.IsNullOrEmpty(userVersion))
            {
                return false;
            }

            try
            {
                return new Version(userVersion) >= new Version(MIN_TRADER_VERSION_FOR_REMOVING_USERS_FROM_GROUP_DICM);
            }
            catch (Exception)
            {
                _logService.Error("Invalid userVersion " + userVersion);
                return false;
            }
        }

        /// <summary>
        /// Usernames are deduplicated for the query, but every entry in the list, duplicates
        /// included, is updated from the one result. The outer wait matches the inner 60-second
        /// timeout, after which the status call returns null.
        /// </summary>
        public async Task AssignStatus(IEnumerable<IDynamicIntercomUserStatus> outDatedUsers, CancellationTokenSource cancellationTokenSource = null)
        {
            var usersForStatusUpdate = outDatedUsers.ToList();
            if (!usersForStatusUpdate.Any())
            {
                return;
            }

            var resultTask = GetDynamicIntercomUsersStatuses(usersForStatusUpdate.DistinctBy(u => u.UserName).Select(u => u.UserName), cancellationTokenSource);
            await _taskFactory.WhenAny(resultTask, _taskFactory.Delay(TimeSpan.FromSeconds(60)));
            // A null result, meaning timeout or cancellation, marks every user Error. A faulted
            // task rethrows here as AggregateException, which AssignUserStatuses catches.
            if (resultTask.IsCompleted && resultTask.Result != null)
            {
                foreach (var user in usersForStatusUpdate)
                {
                    if (resultTask.Result.TryGetValue(user.UserName, out var dynamicIntercomUserStatus))
                    {
                        user.Status = UserStatusHandler(dynamicIntercomUserStatus.DynamicIntercomStatus.Code);
                        user.SocketId = dynamicIntercomUserStatus.SocketId;
                        // The version is normalised by GetUserVersion before it is stored.
                        user.UserVersion = GetUserVersion(dynamicIntercomUserStatus.UserVersion);
                    }
                    else
                    {
                        user.Status = DynamicIntercomUserStatus.Error;
                        _logService.Warn("Error retrieving Adhoc Intercom User Status code from GetDynamicIntercomUsersStatuses for UserName=" + user.UserName);
                    }
                }
            }
            else
            {
                foreach (var user in usersForStatusUpdate)
                {
                    user.Status = DynamicIntercomUserStatus.Error;
                }
                _logService.Warn("Error retrieving Adhoc Intercom User Status code from GetDynamicIntercomUsersStatuses");
            }
        }

        /// <summary>
        /// Exact, case-sensitive match on UserName; returns null when the user is not in the
        /// directory. GetEmail below works the same way.
        /// </summary>
        public string GetFullName(string userName)
        {
            return _allUsers.FirstOrDefault(u => u.UserName == userName)?.FullName;
        }

        public string GetEmail(string userName)
        {
            return _allUsers.FirstOrDefault(u => u.UserName == userName)?.Email;
        }

        /// <summary>
        /// Uses plain Contains on the filtered list, so callers must pass lowercase addresses;
        /// directory emails are not lowercased here. Null or empty entries on either side never
        /// match.
        /// </summary>
        public IEnumerable<IDynamicIntercomUser> GetDynamicIntercomUsersByEmail(IList<string> lowercaseEmailsAddresses)
        {
            var compareList = lowercaseEmailsAddresses.Where(s => !string.IsNullOrEmpty(s)).ToList();
            return _allUsers.Where(u => !string.IsNullOrEmpty(u.Email) && compareList.Contains(u.Email));
        }

        public int GetDynamicIntercomRequestStatusCode()
        {
            return _allUsersLastRefreshedStatusCode;
        }

        /// <summary>
        /// The filter is deferred: it runs against the list held when this is called, each time the
        /// result is enumerated.
        /// </summary>
        public IEnumerable<IDynamicIntercomUser> GetUsersFromUsernames(IEnumerable<string> userNames)
        {
            return _allUsers.Where(u => userNames.Contains(u.UserName));
        }

        /// <summary>
        /// Maps gateway status codes. Code 4 and any unlisted code fall to InValid, the same as 2.
        /// </summary>
        private DynamicIntercomUserStatus UserStatusHandler(int status)
        {
            switch (status)
            {
                //No Status
                case 0:
                    return DynamicIntercomUserStatus.NoStatus;
                //Ringing
                case 1:
                    return DynamicIntercomUserStatus.Ringing;
                //Invalid Request
                case 2:
                    return DynamicIntercomUserStatus.InValid;
                case 3:
                    return DynamicIntercomUserStatus.CallWellInValid;
                case 5:
                    return DynamicIntercomUserStatus.Error;
                default:
                    return DynamicIntercomUserStatus.InValid;
            }
        }

        /// <summary>
        /// Sends one message per user with the same reference and note; nothing is awaited, so the
        /// returned task is already complete when the loop ends.
        /// </summary>
        public async Task OnAddUsersToIntercom(IList<IDynamicIntercomUser> users, string c9Ref, string note)
        {
            foreach (var user in users)
            {
                _dynamicIntercomService.SendDynamicIntercomMessage(user, c9Ref, note);
            }
        }

        public async Task OnGroupDynamicIntercomCall(IList<IDynamicIntercomUser> users, InvokeSource invokeSource,
            string note = "", AudioDeviceTarget device = AudioDeviceTarget.Undefined)
        {
            // A lone SIP user goes to SIP intercom; every other case, including several SIP users,
            // goes through the gateway status query.
            if(users.Count == 1 && users.First().IsSipDynamicUser)
            {
                var sipUser = users.First();
                // A user without an SBC address is first resolved by dial plan, waiting up to 5
                // seconds. On timeout or a null result, a warning is toasted, labelled with the
                // history button when the user came from history, and no call is placed.
                if (string.IsNullOrEmpty(sipUser.SbcIp))
                {
                    var getSipUserTask = GetSipIntercomUser(sipUser.DialPlan);
                    await _taskFactory.WhenAny(getSipUserTask, _taskFactory.Delay(TimeSpan.FromSeconds(5)));
                    if (getSipUserTask.IsCompleted && getSipUserTask.Result != null)
                    {
                        sipUser = getSipUserTask.Result;
                    }
                    else
                    {
                        _notificationService.ToastOrPublish("Unable to place call.", NotificationLevel.Warn, "Redial Failed", "Button: " + sipUser.FromHistoryEntry?.ButtonLabel, true, false, false, default, sipUser.FromHistoryEntry != null);
                        return;
                    }

                }

                // The matching speed dial, found by user Id, is passed as the parent button and
                // may be null. This path uses the audio manager's default intercom device, not the
                // device argument.
                var parentBtn = _dynamicIntercomService.SipSpeedDials.FirstOrDefault(s => s.User.Id.Equals(sipUser.Id));
                _dynamicIntercomService.RequestSipIntercom(sipUser, invokeSource, parentBtn, _audioDeviceManager.IntercomDefaultDevice);
            }
            else
            {
                var resultTask = GetDynamicIntercomUsersStatuses(users.Select(u => u.UserName));
                await _taskFactory.WhenAny(resultTask, _taskFactory.Delay(TimeSpan.FromSeconds(60)));
                // The first history entry among the users labels the failure toast and is passed
                // to the outgoing call.
                var callHistoryEntry = users.FirstOrDefault(u => u.FromHistoryEntry != null)?.FromHistoryEntry;
                if (resultTask.IsCompleted && resultTask.Result != null)
                {
                    foreach (var dynamicIntercomUser in users)
                    {
                        if (resultTask.Result.TryGetValue(dynamicIntercomUser.UserName, out var userOutput))
                        {
                            var cachedUser = _allUsers.FirstOrDefault(u => u.UserName == dynamicIntercomUser.UserName);
                            // user can be removed from list by realtime status updates from production server (ex: user logging off did not trigger logoff), or user could no longer have the permission show in the mobile/html clients (should result in user being removed from client's user list after pushing down the adhoc-forceGetUsers socket request ack 1)
                            // so those users will be no longer be available for group dynamic intercome
                            if (userOutput.DynamicIntercomEnabled)
                            {
                                dynamicIntercomUser.Status = UserStatusHandler(userOutput.DynamicIntercomStatus.Code);
                                dynamicIntercomUser.SocketId = userOutput.SocketId;
                                dynamicIntercomUser.UserVersion = GetUserVersion(userOutput.UserVersion);
                                // Users not yet in the directory are added, so later name lookups
                                // and searches find them.
                                if(cachedUser == null)
                                {
                                    _allUsers.Add(dynamicIntercomUser as DynamicIntercomUser);
                                }
                            }
                            else if(!userOutput.DynamicIntercomEnabled && cachedUser != null)
                            {
                                // Users reported as no longer enabled are dropped from the
                                // directory.
                                _allUsers.Remove(cachedUser);
                            }
                        }
                    }

                    // Only users with a socket id and status InValid or CallWellInValid are
                    // called. These are the two codes a successful parse in ParseUserStatus
                    // produces ("1" gives CallWellInValid), so Ringing, Error and NoStatus users
                    // are left out.
                    var dynamicIntercomUsers = users.Where(u => !string.IsNullOrWhiteSpace(u.SocketId) && (u.Status == DynamicIntercomUserStatus.InValid || u.Status == DynamicIntercomUserStatus.CallWellInValid)).ToList();
                    await _dynamicIntercomService.InitiateOutgoingGroupDynamicIntercom(dynamicIntercomUsers, device, note, callHistoryEntry);
                }
                else
                {
                    // The whole status query failed or timed out, so no call is placed.
                    _notificationService.ToastOrPublish("Unable to place call.", NotificationLevel.Warn, "Redial Failed", "Button: " + callHistoryEntry?.ButtonLabel, true, false, false, default, callHistoryEntry != null);
                }
            }
        }

        private void AddHistoryEntryAsButton(ICallHistoryEntry callHistoryEntry)
        {
            if(callHistoryEntry is SipDynamicIntercomCallHistoryEntry)
            {
                // A SIP entry's PreferredNumber must split on '@' into exactly two non-empty
                // parts, and the first part becomes the dial plan. For example "1234@host" passes,
                // while "a@b@c" or "1234@" is rejected with a warning.
                var splitUser = callHistoryEntry.PreferredNumber?.Split('@');
                if (splitUser != null && splitUser.Length == 2)
                {
                    if(splitUser.All(p => !string.IsNullOrEmpty(p)))
                    {
                        CreateSipDynamicInvite(splitUser[0], callHistoryEntry.CallerIdInfo, false);
                        return;
                    }
                }
                _notificationService.Publish("Invalid SIP Intercom call data", NotificationLevel.Warn);
                _logService.Error("Invalid SIP Intercom call data");
            }
            else
            {
                // Group entries are rebuilt from the directory. History users who are no longer in
                // it are dropped, and if none remain, nothing is published and no warning is
                // shown.
                var recentlyContactedUsers = _allUsers.Where(x => callHistoryEntry.AdhocIcmUsers.Contains(x.UserName)).ToList();
                if (recentlyContactedUsers.Any())
                {
                    CreateIntercomInvite(recentlyContactedUsers, false);
                }
            }
        }

        /// <summary>
        /// A single SIP user becomes a dial-plan invite labelled with the full name; anything else
        /// becomes a group invite.
        /// </summary>
        public void CreateIntercomButton(IList<IDynamicIntercomUser> users, bool isFromIntercomCallWell)
        {
            if (users.Count == 1 && users.First().IsSipDynamicUser)
            {
                var sipUser = users.First();
                CreateSipDynamicInvite(sipUser.DialPlan, sipUser.FullName, isFromIntercomCallWell);
            }
            else
            {
                CreateIntercomInvite(users, isFromIntercomCallWell);
            }
        }

        /// <summary>
        /// Publishes the invite on the IntercomRecentInvite event for subscribers to turn into a
        /// button. Unlike SIP invites, group invites get no duplicate check.
        /// </summary>
        private void CreateIntercomInvite(IEnumerable<IDynamicIntercomUser> recentlyContactedUsers, bool isFromIntercomCallWell)
        {
            var ep = new IntercomRecentInviteItem
            {
                Users = recentlyContactedUsers,
                CreatedFromDynamicIntercomCallWell = isFromIntercomCallWell
            };
            _logService.Kpi("User clicked Add Button for Group Dynamic Intercom");
            _eventAggregator.GetEvent<IntercomRecentInvite>().Publish(ep);
        }

        private void CreateSipDynamicInvite(string dialplan, string label, bool isFromIntercomCallWell)
        {
            // Refuses a second button for the same dial plan, compared case-insensitively by
            // SpeedDialExists.
            if (SpeedDialExists(dialplan))
            {
                _notificationService.Publish("An intercom button for this user already exists", NotificationLevel.Warn);
                return;
            }

            var ep = new IntercomRecentInviteItem
            {
                DialPlan = dialplan,
                IsSipDynamicIntercom = true,
                ButtonLabel = label,
                CreatedFromDynamicIntercomCallWell = isFromIntercomCallWell
            };

            _eventAggregator.GetEvent<IntercomRecentInvite>().Publish(ep);
        }

        public bool SpeedDialExists(string dialPlan) =>
            _dynamicIntercomService.SipSpeedDials.Any(i => string.Equals(i.User.DialPlan, dialPlan, StringComparison.InvariantCultureIgnoreCase));

        /// <summary>
        /// The directory and refresh time change only on a success with non-empty data. A failure
        /// or empty success logs an error and keeps the old list and old timestamp, so the next
        /// GetDynamicIntercomUsers retries at once. The status code is recorded in every case.
        /// </summary>
        private void UpdateUserCache(StatusResponse<DynamicIntercomUser> response, DateTime refreshedTime)
        {
            if (response.IsSuccessStatusCode)
            {
                if (response.Data?.Any() == true)
                {
                    if (!_usingCachedUsers)
                    {
                        // In cached mode, data that came from the local cache is not written back
                        // to it.
                        _loginDataManager.SaveCachedDynamicIntercomUsers(response);
                    }

                    _allUsers = response.Data.ToList();
                    _allUsersLastRefreshed = refreshedTime;
                }
                else
                {
                    _logService.Error("Error retrieving Adhoc Intercom Users");
                }
            }
            else
            {
                _logService.Error("Error retrieving Adhoc Intercom Users");
            }

            _allUsersLastRefreshedStatusCode = response.Status;
        }
        public async Task GetDynamicIntercomUsers()
        {
            // Skips the fetch in cached mode, or when the last successful refresh is at most 30
            // minutes old. For example, a call 20 minutes after a refresh returns at once; a call
            // after 31 minutes fetches.
            if (_usingCachedUsers || DateTime.Now - _allUsersLastRefreshed <= TimeSpan.FromMinutes(GET_USERS_REFRESH_TIME_MINS))
            {
                return;
            }

            var dict = new Dictionary<string, string>
            {
                { "cmd", "GetDynamicIntercomUsers" }
            };

            StatusResponse<DynamicIntercomUser> response =
                await _restCallService.GetAsync<DynamicIntercomUser>(dict, "Error getting Adhoc Intercom Users");

            UpdateUserCache(response, DateTime.Now);
        }

        /// <summary>
        /// Empty data yields Ringing with a null socket, so OnGroupDynamicIntercomCall will not
        /// call that user. Parse failures yield Error. Every result has DynamicIntercomEnabled
        /// true, so these results never cause OnGroupDynamicIntercomCall to remove a user from the
        /// directory.
        /// </summary>
        private AdhocRemoteSocketRequest ParseUserStatus(string data)
        {
            if (string.IsNullOrEmpty(data))
            {
                return new AdhocRemoteSocketRequest()
                {
                    SocketId = null,
                    DynamicIntercomEnabled = true,
                    DynamicIntercomStatus = new AdhocIntercomUserStatusMap { Code = (int)DynamicIntercomUserStatus.Ringing },
                };
            }

            try
            {
                var parsedData = JsonConvert.DeserializeObject<UserStatusData>(data);
                var adhocStatus = parsedData.UserStatus == "1" ? DynamicIntercomUserStatus.CallWellInValid : DynamicIntercomUserStatus.InValid;
                return new AdhocRemoteSocketRequest()
                {
                    SocketId = parsedData.SocketId,
                    UserVersion = parsedData.UserVersion,
                    DynamicIntercomEnabled = true,
                    DynamicIntercomStatus = new AdhocIntercomUserStatusMap { Code = (int)adhocStatus },
                };
            }
            catch (JsonException ex)
            {
                _logService.Error(ex, "Failed to deserialize user status data: '"+data+ "'");
                return new AdhocRemoteSocketRequest()
                {
                    SocketId = null,
                    DynamicIntercomEnabled = true,
                    DynamicIntercomStatus = new AdhocIntercomUserStatusMap { Code = (int)DynamicIntercomUserStatus.Error }
                };
            }
        }

        public async Task<Dictionary<string, AdhocRemoteSocketRequest>> GetDynamicIntercomUsersStatuses(IEnumerable<string> usernames, CancellationTokenSource cancellationTokenSource = null)
        {
            var tcs = new TaskCompletionSource<Dictionary<string, AdhocRemoteSocketRequest>>();
            // The reference tells this request's reply apart from replies to other concurrent
            // requests that reach the same shared event.
            var uniqueRef = Guid.NewGuid().ToString();
            var userList = usernames.ToList();
            // The gateway is asked by user Id, so only usernames found in the directory are sent.
            // When Ids repeat, the first username is kept.
            var idToUser = GetUsersFromUsernames(userList)
                .GroupBy(u => u.Id.ToString())
                .ToDictionary(u => u.Key, u => u.First().UserName);
            void OnUsersStatusGet(UsersStatusEvent usersStatus)
            {
                if (uniqueRef != usersStatus.Ref)
                {
                    return;
                }

                // Replies are keyed back to usernames through idToUser; when one user has several
                // replies, the first one's data is parsed.
                var parsedStatusData = usersStatus.Rsp.GroupBy(user => idToUser[user.UserId])
                    .ToDictionary(user => user.Key, user => ParseUserStatus(user.First().Data));

                //user might not be in returned result, log an error and add an error response
                foreach (var missing in userList.Except(parsedStatusData.Keys))
                {
                    _logService.Error($"User status data missing from returned result for user '{missing}'");
                    parsedStatusData.Add(missing, new AdhocRemoteSocketRequest() {
                        SocketId = null,
                        DynamicIntercomEnabled = true,
                        DynamicIntercomStatus = new AdhocIntercomUserStatusMap { Code = (int)DynamicIntercomUserStatus.Error }
                    });
                }

                // TrySetResult ignores any later reply with the same reference once the result is
                // set.
                tcs.TrySetResult(parsedStatusData);
            }

            // Subscribing before sending the request ensures a fast reply is not missed.
            _gatewayService.UsersStatus += OnUsersStatusGet;

            // The delay uses the caller's token when one is given, so cancelling ends the wait
            // early and the method returns null.
            var delayTask = _taskFactory.WhenAny(tcs.Task, _taskFactory.Delay(TimeSpan.FromSeconds(60), cancellationTokenSource?.Token ?? default));
            _gatewayService.GetUsersStatus(uniqueRef, idToUser.Keys.ToArray());

            try
            {
                await delayTask;

                if (tcs.Task.IsCompleted && tcs.Task.Result != null)
                {
                    return tcs.Task.Result;
                }
            }
            finally
            {
                // Unsubscribing in finally removes the handler whichever way the wait ends, so
                // late replies no longer reach it.
                _gatewayService.UsersStatus -= OnUsersStatusGet;
            }

            _logService.Warn("Error retrieving User Status Info from GetDynamicIntercomUsersStatuses");
            // Null means timeout or cancellation; every caller treats it as a failed query.
            return null;
        }

        private bool MatchSearch(string searchPhrase, string text)
        {
            // Both the search phrase and the text are lowercased, so matching ignores case.
            return text.ToLowerInvariant().Contains(searchPhrase.ToLowerInvariant());
        }

        /// <summary>
        /// Returns an empty list for empty text or an empty directory. Matching runs on first name,
        /// a space and last name, so a phrase spanning both names can match. The current user is
        /// excluded, and results are sorted by FullName with at most 20 returned.
        /// </summary>
        public IEnumerable<ISearchResult> Search(string searchText)
        {
            return string.IsNullOrEmpty(searchText) || !_allUsers.Any()
                ? (IEnumerable<ISearchResult>)Enumerable.Empty<ISearchResult>().ToList()
                : _allUsers.Where(u => MatchSearch(searchText, u.FirstName + " " + u.LastName) && !u.UserName.Equals(_userInfoCacheService.Value.UserName))
                    .OrderBy(x => x.FullName)
                    .Take(MAX_SEARCH_RESULTS)
                    .ToList();
        }

        /// <summary>
        /// The search runs on the server. No request is made when the feature is off, SIP is not
        /// registered, or the text is blank. Each result is marked as a SIP user so button and call
        /// code routes it to the SIP path; failures and empty results both log an error and return
        /// an empty list.
        /// </summary>
        public async Task<IEnumerable<IDynamicIntercomUser>> GetSipUsers(string searchText, CancellationTokenSource cancellationTokenSource)
        {
            if (!DynamicIntercomEnabled || !_dynamicIntercomService.Registered || string.IsNullOrWhiteSpace(searchText))
            {
                return Enumerable.Empty<IDynamicIntercomUser>();
            }

            var sipUsers = new List<DynamicIntercomUser>();

            var dict = new Dictionary<string, string>
            {
                { "cmd", "getSIPDynamicFilteredUsers" },
                { "searchFullName", searchText }
            };

            StatusResponse<DynamicIntercomUser> response =
                await _restCallService.GetAsync<DynamicIntercomUser>(dict, "Error getting SIP Dynamic Intercom Users", null, false, false, null, null, cancellationTokenSource);

            if (response.IsSuccessStatusCode && response.Data?.Any() == true)
            {
                foreach (var user in response.Data)
                {
                    user.IsSipDynamicUser = true;
                }
                sipUsers = response.Data.ToList();
            }
            else
            {
                _logService.Error("Error getting SIP Dynamic Intercom Users");
            }

            return sipUsers;
        }

        /// <summary>
        /// Looks up one user by dial plan within the logged-in firm. Only the first record is used,
        /// and null means the request failed or found nothing.
        /// </summary>
        public async Task<IDynamicIntercomUser> GetSipIntercomUser(string dialPlan)
        {
            var dict = new Dictionary<string, string>
            {
                { "cmd", "getSIPDialPlanUser" },
                { "dialPlan", dialPlan },
                { "firmId", _userInfoCacheService.Value.LoginInfo.FirmId.ToString() }
            };

            StatusResponse<DynamicIntercomUser> response =
                await _restCallService.GetAsync<DynamicIntercomUser>(dict, "Error getting SIP Dynamic Intercom User");

            if (response.IsSuccessStatusCode && response.Data?.Any() == true)
            {
                var sipUser = response.Data.First();
                // Copies the SBC address and user Id into the fields OnGroupDynamicIntercomCall
                // reads: it checks SbcIp to decide whether to look the user up, and matches speed
                // dials by Id.
                sipUser.SbcIp = sipUser.SbcAddress;
                sipUser.Id = sipUser.UserId;
                return sipUser;
            }
            else
            {
                _logService.Warn("Error retrieving User Info from GetSIPDialPlanUser");
                return null;
            }
        }

        private string GetUserVersion(string userVersion)
        {
            // Strip 'DORBEDEX V'/'c9 v' and any spaces from the version string sometimes mobile returns something like 'c9' or ' c9'
            return !string.IsNullOrWhiteSpace(userVersion) ?
                System.Text.RegularExpressions.Regex.Replace(userVersion.Trim().ToLower(), @"(^c9 v)|[A-Za-z\s]", string.Empty)
                : null;
        }
    }
}
