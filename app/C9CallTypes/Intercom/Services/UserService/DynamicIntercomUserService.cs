using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Text.RegularExpressions;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using C9ButtonBoard.Contracts.Services;
using C9CallTypes.Intercom.CallHistory;
using C9CallTypes.Intercom.Contracts;
using C9CallTypes.Intercom.Contracts.Services;
using C9CallTypes.Intercom.Contracts.Services.UserService;
using C9CallTypes.Intercom.Events;
using C9Logging.Contracts;
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;
using DrameNix.Common.Components;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.CallHistory;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using DrameNix.Common.Extensions;
using DrameNix.Common.ProductType;
using DrameNix.Common.Models;
using QuabeVia.Components.Authentication.LoginServices;
using QuabeVia.Components.DynamicIntercom;
#nullable enable
namespace C9CallTypes.Intercom.Services.UserService;

 /**
 * Dynamic Intercom may be independently enabled from Intercom in trader settings.
 * Directory lookups are completely independent of legacy intercom, but the user record
 * contains the information needed to make the call.
 *
 * The actual service calls are here.  The rest is in DynamicIntercomService.
 */
public class DynamicIntercomUserService : BindableBase, IDynamicIntercomUserService, ISearch
{
    // Constants
    private const int          MAX_SEARCH_RESULTS     = 20;
    private const int          GET_USERS_REFRESH_TIME_MINS = 30;
    private const string       MIN_TRADER_VERSION_FOR_REMOVING_USERS_FROM_GROUP_DICM = "3.18.0.0";

    // Services
    private readonly ILogService                        _logService;
    private readonly ITaskFactory                       _taskFactory;
    private readonly IUserPreferenceCacheService        _userPreferenceCacheService;
    private readonly IUserInfoCacheService              _userInfoCacheService;
    private readonly IRestCallService                   _restCallService;
    private readonly IButtonBoardService                _buttonBoardService;
    private readonly IDynamicIntercomService            _dynamicIntercomService;
    private readonly IButtonStore                       _buttonStore;
    private readonly INotificationService               _notificationService;
    private readonly IEventAggregator                   _eventAggregator;
    private readonly IAudioDeviceManager                _audioDeviceManager;
    private readonly ILoginDataManager                  _loginDataManager;
    private readonly IDynamicIntercomRecentsService     _dynamicIntercomRecentsService;
    private readonly IGatewayService                    _gatewayService;
    private readonly ITraderProductTypeService          _traderProductTypeService;
    
    // Commands
    public ICommand AddRecentAsIntercomCommand { get; }
    
    // State
    private bool          _dynamicIntercomEnabled;
    private DateTime      _allUsersLastRefreshed;
    private int           _allUsersLastRefreshedStatusCode;
    private bool          _usingCachedUsers;

    // existing logoff safety feature
    public bool IsDirectoryFromButtonBoard { get; set; }
    IList<DynamicIntercomUser> _allUsers;
    public DynamicIntercomUserService(
        ILogService                                 logService,
        ITaskFactory                                taskFactory,
        IUserPreferenceCacheService                 userPreferenceCacheService,
        IUserInfoCacheService                       userInfoCacheService,
        IRestCallService                            restCallService,
        IButtonBoardService                         buttonBoardService,
        IDynamicIntercomService                     dynamicIntercomService,
        IButtonStore                                buttonStore,
        INotificationService                        notificationService,
        IEventAggregator                            eventAggregator,
        IAudioDeviceManager                         audioDeviceManager,
        ILoginDataManager                           loginDataManager,
        IDynamicIntercomRecentsService              dynamicIntercomRecentsService,
        IGatewayService                             gatewayService,
        ITraderProductTypeService                   traderProductTypeService)
    {
        _logService                         = logService;
        _userInfoCacheService               = userInfoCacheService;
        _buttonBoardService                 = buttonBoardService;
        _dynamicIntercomService             = dynamicIntercomService;
        _buttonStore                        = buttonStore;
        _notificationService                = notificationService;
        _taskFactory                        = taskFactory;
        _userPreferenceCacheService         = userPreferenceCacheService;
        _restCallService                    = restCallService;
        _eventAggregator                    = eventAggregator;
        _audioDeviceManager                 = audioDeviceManager;
        _loginDataManager                   = loginDataManager;
        _dynamicIntercomRecentsService      = dynamicIntercomRecentsService;
        _gatewayService                     = gatewayService;
        _traderProductTypeService           = traderProductTypeService;
        
        _allUsers                  = new List<DynamicIntercomUser>();
        _allUsersLastRefreshed     = DateTime.MinValue;

        AddRecentAsIntercomCommand = new DelegateCommand<ICallHistoryEntry>(AddHistoryEntryAsButton);
    }

    public void OnLoadUserPrefs(bool loadLocalData)
    {
        // safety net to only load users for users that can have dICM, but allow
        // users with a disabled intercom/dICM service to opt in.
        DynamicIntercomEnabled = _traderProductTypeService.CurrentProductType.AllowIntercom &&
                                 (_userInfoCacheService.Value.ReadOnlySettings.DynamicIntercomEnabled ||
                                  _traderProductTypeService.CurrentProductType.EnforceIntercom);
        if (DynamicIntercomEnabled)
        {
            try
            {
                // Once this flag is set from loadLocalData, GetDynamicIntercomUsers skips the REST
                // fetch and UpdateUserCache does not write the cache back.
                _usingCachedUsers = loadLocalData;
                var cachedUsers = _loginDataManager.LoadCachedDynamicIntercomUsers();
                // A default DateTime is used when not loading local data. That is far enough in
                // the past that the first GetDynamicIntercomUsers call always refreshes.
                UpdateUserCache(cachedUsers, loadLocalData ? DateTime.Now : new DateTime());
            }
            catch (FailToLoadLocalDataException e)
            {
                _logService.Error(e, "Failed to load cached dynamic intercom users on startup");
                
                // A local load failure turns the feature off. When the product enforces intercom,
                // the exception is rethrown to the caller instead.
                DynamicIntercomEnabled = !loadLocalData;
                if (_traderProductTypeService.CurrentProductType.EnforceIntercom && loadLocalData)
                {
                    throw;
                }
            }
        }
    }
    
    public void OnLoginCompleted()
    {
        if (DynamicIntercomEnabled)
        {
          _dynamicIntercomService.OnLogin();
          _dynamicIntercomRecentsService.OnLogin();
          GetDynamicIntercomUsers();
        }
    }

    public void OnLogOff()
    {
        // Resetting the refresh time to MinValue makes the next login fetch the directory again.
        // _usingCachedUsers is not reset here.
        _allUsers                        = new List<DynamicIntercomUser>();
        _allUsersLastRefreshed           = DateTime.MinValue;
        _allUsersLastRefreshedStatusCode = 0;
        _dynamicIntercomRecentsService.OnLogOff();
        _dynamicIntercomService.OnLogOff();
    }

    public bool DynamicIntercomEnabled
    {
        get => _dynamicIntercomEnabled;
        set => SetProperty(ref _dynamicIntercomEnabled, value);
    }

    /**
     * This method marks every non-SIP user in the current intercom list whose status
     * was not updated within the last few seconds as unavailable, then refreshes their status.
     */
    public async Task AssignUserStatuses(
        IList<IDynamicIntercomUser> filteredUsers,
        CancellationTokenSource cancellationTokenSource = null)
    {
        try
        {
            // A cancelled search returns before any user is marked Unavailable, so rows already on
            // screen keep their current status.
            if (cancellationTokenSource?.IsCancellationRequested == true)
            {
                // the search has changed and this thread is no longer required.
                return;
            }

            var usersListToBeUpdated = new List<IDynamicIntercomUserStatus>();
            foreach (var user in filteredUsers.Where(f => !f.IsSipDynamicUser))
            {
                // Users whose status was refreshed within the last 5 seconds are left alone. This
                // keeps rapid repeated searches from querying the gateway again for the same rows.
                if (user.StatusUpdatedTime != null && DateTime.Now - user.StatusUpdatedTime.Value <= TimeSpan.FromSeconds(5))
                {
                    continue;
                }
                // Users are shown as Unavailable while the lookup runs. AssignStatus then
                // overwrites this with the real status, or with ServerError on failure or timeout.
                user.Status = DynamicIntercomUserStatus.Unavailable;
                usersListToBeUpdated.Add(user);
            }
            await AssignStatus(usersListToBeUpdated, cancellationTokenSource);
        }
        catch (AggregateException exception)
        {
            foreach (var ex in exception.Flatten().InnerExceptions)
            {
                if (ex is TaskCanceledException)
                {
                    // This is a user error rapidly typing search queries
                    continue;
                }
                _logService.Error(ex, "Error retrieving Adhoc Intercom User Status code from GetDynamicIntercomUsersStatuses, message=" + ex.Message);                    
            }
        }
        catch (TaskCanceledException)
        {
            // This is a user error rapidly typing search queries
        }
    }
    
    public bool IsUserOnSupportedVersion(string userVersion)
    {
        if (string.IsNullOrEmpty(userVersion))
            return false;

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

    public async Task AssignStatus(IEnumerable<IDynamicIntercomUserStatus> outDatedUsers, CancellationTokenSource cancellationTokenSource = null)
    {
        var usersForStatusUpdate = outDatedUsers.ToList();
        if (!usersForStatusUpdate.Any())
        {
            return;
        }
        // User names are de-duplicated before the request. Every entry in usersForStatusUpdate is
        // still updated from the shared result afterwards.
        var resultTask = GetDynamicIntercomUsersStatuses(ListExtensions.DistinctBy(usersForStatusUpdate, u => u.UserName).Select(u => u.UserName).ToList(),
            cancellationTokenSource);
        // The extra 60 second delay bounds the wait even though the status request has its own
        // timeout. If the delay wins, every user in the batch is set to ServerError.
        await _taskFactory.WhenAny(resultTask, _taskFactory.Delay(TimeSpan.FromSeconds(60)));
        if (resultTask.IsCompleted && resultTask.Result != null)
        {
            foreach (var user in usersForStatusUpdate)
            {
                if (resultTask.Result.TryGetValue(user.UserName, out var status))
                {
                    user.Status      = UserStatusHandler(status.DynamicIntercomStatus.Code);
                    user.SocketId    = status.SocketId;
                    user.UserVersion = GetUserVersion(status.UserVersion);
                }
                else
                {
                    user.Status = DynamicIntercomUserStatus.ServerError;
                    _logService.Warn("Error retrieving Adhoc Intercom User Status code from GetDynamicIntercomUsersStatuses for UserName=" + user.UserName);
                }
            }
        }
        else // task timeout, Gateway connection closed before result return, log & set error status
        {
            foreach (var user in usersForStatusUpdate)
            {
                user.Status = DynamicIntercomUserStatus.ServerError;
            }
            _logService.Warn("Error retrieving Adhoc Intercom User Status code from GetDynamicIntercomUsersStatuses");
        }
    }
    
    public string GetFullName(string userName)
    {
        return _allUsers.FirstOrDefault(u => u.UserName == userName)?.FullName;
    }
    
    public string GetEmail(string userName)
    {
        return _allUsers.FirstOrDefault(u => u.UserName == userName)?.Email;
    }

    public IEnumerable<IDynamicIntercomUser> GetDynamicIntercomUsersByEmail(IList<string> lowercaseEmailsAddresses)
    {
        var compareList = lowercaseEmailsAddresses.Where(s => !string.IsNullOrEmpty(s)).ToList();
        return _allUsers.Where(u =>
            !string.IsNullOrEmpty(u.Email) &&
            compareList.Contains(u.Email));
    }
    
    public int GetDynamicIntercomRequestStatusCode()
    {
        return _allUsersLastRefreshedStatusCode;
    }

    public IEnumerable<IDynamicIntercomUser> GetUsersFromUsernames(IEnumerable<string> userNames)
    {
        return _allUsers.Where(u => userNames.Contains(u.UserName));
    }

    /// <summary>
    /// Codes 0, 1, 2, 3 and 5 are passed straight through as the enum value. Any other code,
    /// including 4, is treated as Available.
    /// </summary>
    private DynamicIntercomUserStatus UserStatusHandler(int status)
    {
        switch (status)
        {
            case 0:
            case 1:
            case 2:
            case 3:
            case 5:
                return (DynamicIntercomUserStatus)status;
            default:
                return DynamicIntercomUserStatus.Available;
        }
    }

    public async Task OnAddUsersToIntercom(IList<IDynamicIntercomUser> users, string c9Ref, string note)
    {
        foreach (var user in users)
        {
           _dynamicIntercomService.SendDynamicIntercomMessage(user, c9Ref, note);
        }
    }

    /// <summary>
    /// Calls one or more conflated users, using the same build as dcdCall
    /// </summary>
    /// <param name="users">A list of dynamic intercom users being called.</param>
    /// <param name="invokeSource">The action trigging this call.</param>
    /// <param name="note">The session note text, with an optional DORBEDEX reference.</param>
    /// <param name="device">The currently active intercom speaker or headset device id.</param>
    public async Task OnGroupDynamicIntercomCall(IList<IDynamicIntercomUser> users, InvokeSource invokeSource,
        string note = "", AudioDeviceTarget device = AudioDeviceTarget.None)
    {
        
        // For SIP at 2.46 we do not allow for a unified ring of SIP users with dICM
        if (users.Count == 1 && users.First().IsSipDynamicUser)
        {
            var sipUser = users.First();

            // A SIP user without an SBC address, such as a redial from history, is looked up by
            // dial plan. The lookup gets up to 5 seconds before the call is abandoned with a
            // warning.
            if (string.IsNullOrEmpty(sipUser.SbcIp))
            {
                var getSipUserTask = GetSipIntercomUser(sipUser.DialPlan);
                
                await _taskFactory.WhenAny(getSipUserTask, _taskFactory.Delay(TimeSpan.FromSeconds(5)));
                
                if (getSipUserTask.IsCompleted && getSipUserTask.Result is not null)
                {
                    sipUser = getSipUserTask.Result;
                }
                else
                {
                    // subsequent history click failures are handled here to give the
                    // user some semblance of an idea these things aren't coming from their
                    // own bad action.
                    _notificationService.ToastOrPublish(
                        "Unable to place call.",
                        NotificationLevel.Warning,
                        "Redial Failed",
                        "Button: " + sipUser.FromHistoryEntry?.ButtonLabel,
                        true,false,false,null, sipUser.FromHistoryEntry is not null);
                    return;
                }
            }
            var speedDial = _dynamicIntercomService.SipSpeedDials.FirstOrDefault(s => Equals(s.User.Id, sipUser.Id));
            _dynamicIntercomService.RequestSipIntercom(sipUser, invokeSource, speedDial, _audioDeviceManager.IntercomDefaultDevice);
        }
        else
        {
            
            // SIP at this revision can not share out the latest user ssession data (if any, SIP will not have any, Local can have something else) 
            // we are updating the ref. data for a second time in case someone sets focus between Start Flow -> accept the latest user data
            var resultTask = GetDynamicIntercomUsersStatuses(users.Select(u => u.UserName).ToList());
            await _taskFactory.WhenAny(resultTask, _taskFactory.Delay(TimeSpan.FromSeconds(60)));
            
            var invokeHistoryEntry = users.FirstOrDefault(u => u.FromHistoryEntry != null)?.FromHistoryEntry;
            // if we've returned here from spotting a change in the intercom it may not
            // be there (in the case of adding someone to a call to not lose history.
            // even though it may strictly make sense to store the new 'virtual' users and update them.
            
            if (resultTask.IsCompleted && resultTask.Result != null)
            {
                foreach (var dynamicIntercomUser in users)
                {
                    if (resultTask.Result.TryGetValue(dynamicIntercomUser.UserName, out var status))
                    {
                        var existingUser = _allUsers.FirstOrDefault(u => u.UserName == dynamicIntercomUser.UserName);
                        // Users found with intercom enabled are added to the directory if not
                        // already present. Users who have opted out are removed from it.
                        if (status.DynamicIntercomEnabled)
                        {
                            dynamicIntercomUser.Status = UserStatusHandler(status.DynamicIntercomStatus.Code);
                            dynamicIntercomUser.SocketId = status.SocketId;
                            dynamicIntercomUser.UserVersion = GetUserVersion(status.UserVersion);
                            
                            // new adhoc user? We can get self user records or users with poor message passing OR
                            // through history recent based calls originally made from a button
                            if (existingUser == null)
                            {
                                // The as cast yields null for other IDynamicIntercomUser
                                // implementations, and that null would be added to _allUsers.
                                _allUsers.Add(dynamicIntercomUser as DynamicIntercomUser);
                            }
                        }
                        // user has optted out of dynamic intercom
                        else if (!status.DynamicIntercomEnabled && existingUser != null)
                        {
                            _allUsers.Remove(existingUser);
                        }
                    }
                }

                // Only users with a socket that are Available or Idle are called. The outgoing
                // call can therefore start with fewer users than requested, or with none.
                var finalUsers = users.Where(u => !string.IsNullOrWhiteSpace(u.SocketId) &&
                                                  (u.Status == DynamicIntercomUserStatus.Available || u.Status == DynamicIntercomUserStatus.Idle))
                    .ToList();
                await _dynamicIntercomService.InitiateOutgoingGroupDynamicIntercom(finalUsers, device, note, invokeHistoryEntry);
            }
            else
            {
                // subsequent history click failures are handled here to give the
                // user some semblance of an idea these things aren't coming from their
                // own bad action.
                _notificationService.ToastOrPublish(
                    "Unable to place call.",
                    NotificationLevel.Warning,
                    "Redial Failed",
                    "Button: " + invokeHistoryEntry?.ButtonLabel,
                    true,false,false,null, invokeHistoryEntry is not null);
            }
        }
    }

    private void AddHistoryEntryAsButton(ICallHistoryEntry callHistoryEntry)
    {
        if (callHistoryEntry is SipDynamicIntercomCallHistoryEntry)
        {
            // SIP history entries are expected as "user@host" with both parts non-empty. Only the
            // part before '@' is used as the dial plan.
            var parts = callHistoryEntry.PreferredNumber?.Split(new char[] { '@' });
            if (parts?.Length == 2 && parts.All(p => !string.IsNullOrEmpty(p)))
            {
                CreateSipDynamicInvite(parts[0], callHistoryEntry.CallerIdInfo, false);
            }
            else
            {
                _notificationService.Publish("Invalid SIP Intercom call data", NotificationLevel.Warning);
                _logService.Error("Invalid SIP Intercom call data");
            }
        }
        else
        {
            // Non-SIP history entries can only be turned into buttons for users still present in
            // the loaded directory. If none remain, nothing is published.
            var usersFromRecentCalls = _allUsers
                .Where(x => callHistoryEntry.AdhocIcmUsers.Contains(x.UserName))
                .ToList();
            if (usersFromRecentCalls.Any())
            {
                CreateIntercomInvite(usersFromRecentCalls, false);
            }
        }
    }

    public void CreateIntercomButton(IList<IDynamicIntercomUser> users, bool isFromIntercomCallWell)
    {
        if (users.Count == 1 && users.First().IsSipDynamicUser)
        {
            var user = users.First();
            CreateSipDynamicInvite(user.DialPlan, user.FullName, isFromIntercomCallWell);
        }
        else
        {
            CreateIntercomInvite(users, isFromIntercomCallWell);
        }
    }

    private void CreateIntercomInvite(IEnumerable<IDynamicIntercomUser> recentlyContactedUsers, bool isFromIntercomCallWell)
    {
        var intercomRecentInviteItem = new IntercomRecentInviteItem
        {
            Users = recentlyContactedUsers,
            CreatedFromDynamicIntercomCallWell = isFromIntercomCallWell
        };
        _logService.Kpi("User clicked Add Button for Group Dynamic Intercom");
        _eventAggregator.GetEvent<IntercomRecentInvite>().Publish(intercomRecentInviteItem);
    }

    private void CreateSipDynamicInvite(string dialplan, string label, bool isFromIntercomCallWell)
    {
        // Duplicate SIP buttons are refused. Dial plans are compared without regard to case.
        if (SpeedDialExists(dialplan))
        {
            _notificationService.Publish("An intercom button for this user already exists", NotificationLevel.Warning);
            return;
        }
        var intercomRecentInviteItem = new IntercomRecentInviteItem
        {
            DialPlan = dialplan,
            IsSipDynamicIntercom = true,
            ButtonLabel = label,
            CreatedFromDynamicIntercomCallWell = isFromIntercomCallWell
        };
        _eventAggregator.GetEvent<IntercomRecentInvite>().Publish(intercomRecentInviteItem);
    }

    public bool SpeedDialExists(string dialPlan)
    {
        return _dynamicIntercomService.SipSpeedDials.Any(i => string.Equals(i.User.DialPlan, dialPlan, StringComparison.InvariantCultureIgnoreCase));
    }
    
    private void UpdateUserCache(StatusResponse<DynamicIntercomUserDto> response, DateTime refreshedTime)
    {
        // An empty or failed response keeps the previous user list and refresh time. Only the
        // status code is always updated, so GetDynamicIntercomRequestStatusCode reflects the last
        // attempt.
        if (response.IsSuccessStatusCode && response.Data?.Any() == true)
        {
            if (!_usingCachedUsers)
            {
                _loginDataManager.SaveCachedDynamicIntercomUsers(response);
            }
            _allUsers                                       = response.Data.Select(dto => new DynamicIntercomUser(dto)).ToList();
            _allUsersLastRefreshed                          = refreshedTime;
        }
        else
        {
            _logService.Error("Error retrieving Adhoc Intercom Users");
        }
        _allUsersLastRefreshedStatusCode = response.Status;
    }

    public async Task GetDynamicIntercomUsers()
    {
        // if we've loaded the users cache OR
        // we've loaded the users already, we'll require push messages to add new records
        if (_usingCachedUsers || DateTime.Now - _allUsersLastRefreshed <= TimeSpan.FromMinutes(GET_USERS_REFRESH_TIME_MINS))
        {
            return;
        }
        // get a full users listing with the basic fields
        Dictionary<string, string> requestParams = new Dictionary<string, string>
        {
            { "cmd", "GetDynamicIntercomUsers" }
        };

        var response = await _restCallService.GetAsync<DynamicIntercomUserDto>(requestParams, "Error getting Adhoc Intercom Users");

        UpdateUserCache(response, DateTime.Now);
    }

    private AdhocRemoteSocketRequest ParseUserStatus(string data)
    {
        // Empty data returns a record with status code 1 and no SocketId. The group call filter
        // drops entries without a SocketId.
        if (string.IsNullOrEmpty(data))
        {
            // this would be a self user record.
            // handling may differ depending on if this is a self call or a true caller call, 
            // since they won't be able to view this user status.
            
            return new AdhocRemoteSocketRequest
            {
                SocketId = null,
                DynamicIntercomEnabled = true,
                DynamicIntercomStatus = new AdhocIntercomUserStatusMap
                {
                    Code = 1
                }
            };
        }

        try
        {
            var userStatusData = Newtonsoft.Json.JsonConvert.DeserializeObject<UserStatusData>(data);
            // Only a UserStatus of "1" is reported as Idle; any other value is reported as
            // Available.
            var status = userStatusData.UserStatus == "1"
                ? DynamicIntercomUserStatus.Idle
                : DynamicIntercomUserStatus.Available;
            return new AdhocRemoteSocketRequest
            {
                SocketId = userStatusData.SocketId,
                UserVersion = userStatusData.UserVersion,
                DynamicIntercomEnabled = true,
                DynamicIntercomStatus = new AdhocIntercomUserStatusMap
                {
                    Code = (int)status
                }
            };
        }
        catch (Newtonsoft.Json.JsonException e)
        {
            // Bad JSON is logged and becomes a ServerError entry for that user, so one bad record
            // does not fail the whole batch.
            _logService.Error(e, $"Failed to deserialize user status data: '{data}'");
            return new AdhocRemoteSocketRequest
            {
                SocketId = null,
                DynamicIntercomEnabled = true,
                DynamicIntercomStatus = new AdhocIntercomUserStatusMap
                {
                    Code = (int)DynamicIntercomUserStatus.ServerError
                }
            };
        }
    }

    public async Task<Dictionary<string, AdhocRemoteSocketRequest>> GetDynamicIntercomUsersStatuses(
        IEnumerable<string> usernames, CancellationTokenSource cancellationTokenSource = null)
    {
        var tcs = new TaskCompletionSource<Dictionary<string, AdhocRemoteSocketRequest>>();
        var uniqueRef = Guid.NewGuid().ToString();
        var userList = usernames.ToList();
        // Grouping by id keeps one user name per id when the directory holds duplicate records for
        // the same id.
        var idToUser = GetUsersFromUsernames(userList)
            .GroupBy(u => u.Id.ToString())
            .ToDictionary(
                u => u.Key,
                u => u.First().UserName);

        void OnUsersStatus(UsersStatusEvent usersStatus)
        {
            if (uniqueRef != usersStatus.Ref)
            {
                return;
            }

            // The gateway reply is matched by the Ref sent with the request, so replies to other
            // concurrent status requests are ignored. Each reply id is mapped back to a user name
            // through idToUser; an id not in that map throws KeyNotFoundException inside the
            // handler.
            var result = usersStatus.Rsp.GroupBy(user => idToUser[user.UserId]).ToDictionary(
                user=>user.Key,
                user=>ParseUserStatus(user.First().Data));

            // if a user is not loaded...the websocket did something unexpected
            foreach (var missing in userList.Except(result.Keys))
            {
                _logService.Error($"User status data missing from returned result for user '{missing}'");
                result.Add(missing, new AdhocRemoteSocketRequest
                {
                    SocketId = null,
                    DynamicIntercomEnabled = true,
                    DynamicIntercomStatus = new AdhocIntercomUserStatusMap
                    {
                        Code = (int)DynamicIntercomUserStatus.ServerError
                    }
                }); 
            }  
            
            tcs.TrySetResult(result);  
        }
        
        // The handler is attached before GetUsersStatus is sent so a fast reply cannot arrive
        // before anyone is listening. It is detached in the finally block, so each call leaves no
        // handler behind, even on timeout or cancellation.
        _gatewayService.UsersStatus += OnUsersStatus;

        // Waits at most 60 seconds. Cancelling the token ends the delay early, and the method then
        // returns null rather than a partial result.
        var finished = _taskFactory.WhenAny(
            tcs.Task,
            _taskFactory.Delay(
                TimeSpan.FromSeconds(60),
                cancellationTokenSource?.Token ?? default)
        );

        // Only user names found in the loaded directory produce ids. Names that are not loaded are
        // never sent to the gateway and come back as ServerError entries, which the missing-user
        // loop fills in.
        _gatewayService.GetUsersStatus(uniqueRef, idToUser.Keys.ToArray());
        try
        {
            await finished;

            // Falls through to the warning and returns null when the delay finishes first. Callers
            // treat null as a failed or timed-out lookup.
            if (tcs.Task.IsCompleted && tcs.Task.Result != null)
            {
                return tcs.Task.Result;
            }
        }
        finally
        {
            _gatewayService.UsersStatus -= OnUsersStatus;
        }
        
        _logService.Warn("Error retrieving User Status Info from GetDynamicIntercomUsersStatuses");
        return null;
    }

    private bool MatchSearch(string searchPhrase, string text)
    {
        // Both the search phrase and the text are lowercased, so matching ignores case.
        return text.ToLowerInvariant().Contains(searchPhrase.ToLowerInvariant());
    }

    public IEnumerable<ISearchResult> Search(string searchText)
    {
        if (string.IsNullOrEmpty(searchText) || !_allUsers.Any())
            return Enumerable.Empty<ISearchResult>().ToList();

        return _allUsers
            .Where(u => MatchSearch(searchText, u.FirstName + " " + u.LastName) && !u.UserName.Equals(_userInfoCacheService.Value.UserName))
            .OrderBy(x => x.FullName)
            .Take(MAX_SEARCH_RESULTS)
            .ToList();
    }

    public async Task<IEnumerable<IDynamicIntercomUser>> GetSipUsers(string searchText, CancellationTokenSource cancellationTokenSource)
    {
        // SIP search runs only when dynamic intercom is enabled and the intercom service is
        // registered. A blank search returns an empty list without a request.
        if (!DynamicIntercomEnabled || !_dynamicIntercomService.Registered || string.IsNullOrWhiteSpace(searchText))
        {
            return Enumerable.Empty<IDynamicIntercomUser>();
        }

        var sipUsers = new List<DynamicIntercomUser>();
        Dictionary<string, string> requestParams = new Dictionary<string, string>
        {
            { "cmd", "getSIPDynamicFilteredUsers" }, { "searchFullName", searchText }
        };
        var response = await _restCallService.GetAsync<DynamicIntercomUser>(requestParams, "Error getting SIP Dynamic Intercom Users", null, false, false, null, null, cancellationTokenSource);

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
    /// Performs an asynchronous operation to retrieve details about a SIP intercom user identified by their dial plan
    /// from the external service.
    /// This method is used when a speed dial does not already have that information, for redial from 
    /// from SIP user from as far back as intercom call history lasts.
    /// </summary>
    /// <remarks>The retrieved SBC address and user id are copied into the fields used by the
    /// legacy structure for backwards compatibility before the user is returned.</remarks>
    /// <param name="dialPlan">The dial plan identifier used to locate the SIP intercom user.</param>
    /// <returns>
    /// A task that represents the asynchronous operation. The task result
    /// contains an instance of the retrieved SIP Dynamic Intercom user if found; otherwise, <see langword="null"/>.
    /// </returns>
    public async Task<IDynamicIntercomUser> GetSipIntercomUser(string dialPlan)
    {
        Dictionary<string, string> requestParams = new Dictionary<string, string>
        {
            { "cmd", "getSIPDialPlanUser" }, 
            { "dialPlan", dialPlan },
            { "firmId", _userInfoCacheService.Value.LoginInfo.FirmId.ToString() }
        };

        var response = await _restCallService.GetAsync<DynamicIntercomUser>(requestParams, "Error getting SIP Dynamic Intercom User");
        
        if (response.IsSuccessStatusCode && response.Data?.Any() == true)
        {
            var user = response.Data.First();
            // The SBC address and user id are copied into SbcIp and Id, the fields the SIP call
            // path reads.
            user.SbcIp = user.SbcAddress;
            user.Id = user.UserId;
            return user;
        }
        
        _logService.Warn("Error retrieving User Info from GetSIPDialPlanUser");
        return null;
    }

    /// <summary>
    /// This has to be stupid because of how Gateway responds to this request...
    /// </summary>
    private string GetUserVersion(string? userVersion)
    {
        if (!string.IsNullOrWhiteSpace(userVersion))
        {
            var cleanUserVersion = userVersion.Trim().ToLower();
            cleanUserVersion = Regex.Replace(cleanUserVersion, "(^c9 v)|[A-Za-z\\s]", string.Empty);

            return cleanUserVersion;
        }

        return null;
    }
}
