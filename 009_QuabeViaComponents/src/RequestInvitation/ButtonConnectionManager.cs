/*
 * Loads a user's connections from four backend sources, turns them into view models and keeps them
 * in step with the user's buttons, pending buttons and pages. LoadAsync and LoadSlimAsync start
 * the four fetches together, wait for all of them, and map the results through DtoToModels and
 * TvAudioDtoToModels, checking each connection against the cached ButtonArr. The button array on
 * _userInfoCacheService.Value is state shared by every method here: lookups read it, Unsubscribe
 * and DeleteConnection remove from it, and AddConnectionToPage and RequestApproval return early
 * when a button for the connection is already in it. The commands hand connections to the button
 * position view model and publish events that open a child window or report a deleted button.
 */
using MineTra.Contracts;
using DrariRia.Dto;
using DrameNix.Common;
using DrameNix.Common.Components.ConnectionAmountControl;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.Pagination;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Concurrency;
using DrameNix.Common.Constants;
using DrameNix.Common.DialPadState;
using DrameNix.Common.Events;
using DrameNix.Common.Helpers;
using DrameNix.Common.Models;
using DrameNix.Common.Models.Groups;
using DrameNix.Contracts;
using QuabeVia.Components.CloudSFU;
using QuabeVia.Components.CloudSFU.Models;
using QuabeVia.Components.Community;
using QuabeVia.Components.Preferences;
using QuabeVia.Components.SBC;
using QuabeVia.Events;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using C9Logging.Contracts;

namespace QuabeVia.Components.RequestInvitation
{
    public class ButtonConnectionManager : BindableBase, IButtonConnectionManager
    {
        private readonly ILogService _logService;
        private readonly IRestCallService _restCallService;
        private readonly IProtobufService _protobufService;
        private readonly ITaskFactory _taskFactory;
        private readonly IUserInfoCacheService _userInfoCacheService;
        private readonly IEventAggregator _eventAggregator;
        private readonly IButtonPositionViewModel _buttonPositionViewModel;
        private readonly IConnectionCountController _connectionCountController;
        private readonly ISfuService _sfuService;
        private readonly INotificationService _notificationService;
        private readonly IPaginationService _paginationService;
        private readonly IInvitationService _invitationService;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        /// <summary>
        /// Stores the services, builds the commands and starts with an empty AllConnections so
        /// bindings have a collection before any load. _buttonPositionViewModel.Init receives this
        /// instance before StartupPendingConnections is assigned, so that list is still null during
        /// the Init call.
        /// </summary>
        public ButtonConnectionManager(ILogService logService, IRestCallService restCallService, ITaskFactory taskFactory, 
            IUserInfoCacheService userInfoCacheService, IEventAggregator eventAggregator, IButtonPositionViewModel buttonPositionViewModel,
            IConnectionCountController connectionCountController, ISfuService sfuService, 
            INotificationService notificationService, IPaginationService paginationService, IInvitationService invitationService,
            IProtobufService protobufService, IUserPreferenceCacheService userPreferenceCacheService)
        {
            _logService = logService;
            _restCallService = restCallService;
            _protobufService = protobufService;
            _taskFactory = taskFactory;
            _userInfoCacheService = userInfoCacheService;
            _eventAggregator = eventAggregator;
            _buttonPositionViewModel = buttonPositionViewModel;
            _connectionCountController = connectionCountController;
            _sfuService = sfuService;
            _notificationService = notificationService;
            _paginationService = paginationService;
            _invitationService = invitationService;
            _userPreferenceCacheService = userPreferenceCacheService;
            AllConnections = new ObservableCollection<ConnectionViewModel>();
            
            SubscribeCommand = new DelegateCommand<ConnectionViewModel>(OnSubscribe);
            // DelegateCommand takes a synchronous action, so the awaited unsubscribe runs as an
            // async lambda whose task is not returned to the command's caller.
            UnsubscribeCommand = new DelegateCommand<ConnectionViewModel>(async c => await OnUnsubscribe(c));
            ActionIncomingConnection = new DelegateCommand<ConnectionViewModel>(OnActionIncomingConnection);

            _buttonPositionViewModel.Init(this);

            StartupPendingConnections = new List<ConnectionViewModel>();
        }

        /// <summary>
        /// Returns false, and leaves AllConnections as it was, when cancellation was requested or
        /// any of the four replies failed or carried null Data. Otherwise it replaces
        /// AllConnections. Only the non-login path assigns pages; the login path only checks
        /// approval states.
        /// </summary>
        public async Task<bool> LoadAsync(bool isLogin, CancellationTokenSource cancellationTokenSource)
        {
            var firmConnectionTask = GetStandardConnections(cancellationTokenSource);
            var intercomConnectionTask = GetIntercomConnections(cancellationTokenSource);
            var hootConnectionTask = GetHootConnections(cancellationTokenSource);
            var tvAudioConnectionTask = GetTvAudioConnections(cancellationTokenSource);

            // The four requests run at the same time; reading Result afterwards does not block
            // because every task has finished.
            await _taskFactory.WhenAll(firmConnectionTask, intercomConnectionTask, hootConnectionTask, tvAudioConnectionTask);
            var firmConnectionResponse = firmConnectionTask.Result;
            var intercomConnectionResponse = intercomConnectionTask.Result;
            var hootConnectionResponse = hootConnectionTask.Result;
            var tvAudioConnectionResponse = tvAudioConnectionTask.Result;

            // Cancellation is checked only once all four requests are done, so a cancelled load
            // still waits for them all.
            if (cancellationTokenSource?.IsCancellationRequested ?? false)
            {
                return false;
            }

            if (!firmConnectionResponse.IsSuccessStatusCode
                || !intercomConnectionResponse.IsSuccessStatusCode
                || !hootConnectionResponse.IsSuccessStatusCode
                || !tvAudioConnectionResponse.IsSuccessStatusCode
                || firmConnectionResponse.Data == null 
                || intercomConnectionResponse.Data == null 
                || hootConnectionResponse.Data == null
                || tvAudioConnectionResponse.Data == null)
            {
                return false;
            }

            // Firm connections of the IntercomMusicToInternetAudio call type are dropped before
            // the merge. Union also removes entries that are equal under the DTO type's default
            // equality, so a connection returned by two sources under that equality appears once.
            var connections = firmConnectionResponse
                                .Data
                                .Where(d => CallButtonTypes.GetCallType(d.C9RefNum) != CallType.IntercomMusicToInternetAudio)
                                .Union(intercomConnectionResponse.Data)
                                    .Union(hootConnectionResponse.Data)
                                    .ToList();

            // Null slots in ButtonArr are skipped here. Later lookups in this class skip them
            // too.
            var existingButtons = _userInfoCacheService.Value.ButtonArr.Where(x => x != null).ToArray();

            // The collection instance is replaced, not cleared and refilled, so anything that kept
            // a reference to the previous collection keeps the old one.
            this.AllConnections = new ObservableCollection<ConnectionViewModel>(DtoToModels(connections, existingButtons));

            // Only the first TV audio DTO in the reply is mapped; its inner list supplies the TV
            // audio connections.
            AllConnections.AddRange(TvAudioDtoToModels(tvAudioConnectionResponse.Data.FirstOrDefault(), existingButtons));

            if (!isLogin)
            {
                SetConnectionToPage();
                return true;
            }

            // When connection approval is disabled, every connection is expected to come back
            // Approved; any other state is only logged and the connections are still kept.
            if (!_userInfoCacheService.Value.ReadOnlySettings.EnableConnectionApproval)
            {
                if (AllConnections.Any(x => x.State != ConnectionState.Approved))
                {
                    _logService.Fatal("Request Approval turned off, Connection with non Approved state returned from backend at login. All Connections should be Approved state.");
                }
            }

            return true;
        }

        /// <summary>
        /// Gives each connection the page that the pagination service reports for its C9RefNum.
        /// With no pages, SelectedPage is left as it is on every connection.
        /// </summary>
        public void SetConnectionToPage()
        {
            if (!_paginationService.Pages.Any())
            {
                return;
            }

            foreach (var connectionViewModel in AllConnections)
            {
                connectionViewModel.SelectedPage = _paginationService.GetPage(connectionViewModel.C9RefNum);
            }
        }

        public ObservableCollection<ConnectionViewModel> AllConnections { get; private set; }
        public ICommand SubscribeCommand { get; }
        public ICommand UnsubscribeCommand { get; }
        public ICommand ActionIncomingConnection { get; }
        public List<ConnectionViewModel> StartupPendingConnections { get; }

        /// <summary>
        /// Sets up a button only for an Approved connection that has no button yet; the C9RefNum
        /// match here is case-sensitive. It is async void, so callers cannot await it and its
        /// exceptions do not reach them.
        /// </summary>
        private async void AddConnectionToPage(IConnectionPage selectedPage, ConnectionViewModel connectionViewModel)
        {
            if (connectionViewModel.State != ConnectionState.Approved)
            {
                return;
            }

            var buttonArr = _userInfoCacheService.Value.ButtonArr;
            var buttons = buttonArr.Where(x => x != null && string.Equals(x.C9RefNum, connectionViewModel.C9RefNum)).ToArray();
            if (buttons.Any())
            {
                return;
            }

            var connection = connectionViewModel.Connection;
            // The button type is worked out from the connection's C9RefNum, and the selected
            // page's number decides where the button goes.
            var activeButton = await _invitationService.SetupButton(_userInfoCacheService.Value,
                connection.ButtonLabel, connection.GroupId, connection.GroupName,
                connection.VcId, CallButtonTypes.VcType(connection.C9RefNum), connection.VcInstId, connection.C9RefNum,
                selectedPage.Page, true, connectionViewModel.IsPeerToPeer, connection.GlobalMuteExcluded);
            // A null result means no button was created, so the connection stays inactive and its
            // invite is kept.
            if (activeButton != null)
            {
                connectionViewModel.IsActive = true;
                connectionViewModel.AllowFloat = true;
                _invitationService.RemoveInvite(connectionViewModel);
            }
        }

        /// <summary>
        /// Sends one approval request for the connection's vcInst and acts on the first status in
        /// the reply. For example, a successful reply with Pending adds a pending button to the
        /// selected page and removes the invite, then sets State to Pending; a failed reply with
        /// Denied shows the denied warning and sets State to Denied.
        /// </summary>
        public async Task RequestApproval(IConnectionPage selectedPage, ConnectionViewModel connectionViewModel)
        {
            // Check if it is already on the page
            var buttonArr = _userInfoCacheService.Value.ButtonArr;
            var buttons = buttonArr.Where(x => x != null && string.Equals(x.C9RefNum, connectionViewModel.C9RefNum)).ToArray();
            if (buttons.Any())
            {
                return;
            }

            var requestApprovalData = new Dictionary<string, string>
            {
                { "cmd", "RequestApproval" },
                { "vcInstId", connectionViewModel.Connection.VcInstId.ToString() }
            };
            var response = await _restCallService.PostAsync<ApprovalRequestResponse>(requestApprovalData,
                $"Error when requesting approval for vcinst {connectionViewModel.Connection.VcInstId}");

            // The new state is read before the status code is checked, because a failed reply can
            // still carry Denied. A null Data gives no state.
            var newState = response.Data?.Select(d => d.Status?.ToConnectionStateEnum()).FirstOrDefault();

            if (response.IsSuccessStatusCode)
            {
                // A successful reply whose status converts to neither Pending nor Approved changes
                // nothing here apart from the final state update.
                if(newState == ConnectionState.Pending)
                {
                    // Only add if not already pending
                    if (!_paginationService.GetPendingButtons().Any(b => string.Equals(b.C9RefNum, connectionViewModel.C9RefNum, StringComparison.InvariantCultureIgnoreCase)))
                    {
                        _paginationService.AddPendingButtonToPage(connectionViewModel, selectedPage.Page);
                        _invitationService.RemoveInvite(connectionViewModel);
                    }
                }
                else if(newState == ConnectionState.Approved)
                {
                    // State is set to Approved before the call because AddConnectionToPage returns
                    // early for any other state.
                    connectionViewModel.State = ConnectionState.Approved;
                    // This is not awaited, so RequestApproval can return before the button exists.
                    AddConnectionToPage(selectedPage, connectionViewModel);
                }
            }
            else
            {
                if (newState == ConnectionState.Denied)
                {
                    _notificationService.Publish("Connection request denied", NotificationLevel.Warning);
                }
                else
                {
                    _notificationService.Publish("Connection request failed", NotificationLevel.Warning);
                }
            }

            // This runs on every path, including failures, so a Denied status in a failed reply
            // still reaches the view model.
            if (newState.HasValue)
            {
                connectionViewModel.State = newState.Value;
            }
        }

        /// <summary>
        /// Deletes the user's button for the given C9RefNum, matched case-insensitively. Only a
        /// status of exactly 200 counts as success, and only then is the button removed from the
        /// cache and ButtonDeleted published. AllConnections is not touched here; OnUnsubscribe
        /// updates the view model.
        /// </summary>
        public async Task<bool> Unsubscribe(string c9Ref)
        {
            var button = _userInfoCacheService.Value.ButtonArr.FirstOrDefault(x => x != null && string.Equals(x.C9RefNum, c9Ref, StringComparison.InvariantCultureIgnoreCase));
            if (button == null)
            {
                var msg = $"No button with given C9RefNum: {c9Ref} found.";
                _logService.Error(msg);
                _notificationService.Publish(msg, NotificationLevel.Warning);
                return false;
            }

            // The delete is keyed by the button's numeric Id and the cached user name, not by the
            // C9RefNum.
            var deleteButtonResponse = await DeleteButton(button.Id, _userInfoCacheService.Value.UserName);
            if (deleteButtonResponse.Status != 200)
            {
                var msg = $"Unable to delete button with C9RefNum: {c9Ref} response: {deleteButtonResponse.StatusMsg}";
                _logService.Error(msg);
                _notificationService.Publish(msg, NotificationLevel.Warning);
                return false;
            }

            _userInfoCacheService.Value.ButtonArr.Remove(button);
            _eventAggregator.GetEvent<ButtonDeleted>().Publish(c9Ref);
            _logService.Info($"Button deletion completed for C9RefNum: {c9Ref}.");
            return true;
        }

        /// <summary>
        /// Deletes the connection on the server first; if that fails, nothing local changes. After
        /// a successful delete it removes the matching button from the given userInfo, any pending
        /// button and the view model. If no view model matches, it returns false and publishes no
        /// ButtonDeleted, even though the server delete and the other local removals have already
        /// happened.
        /// </summary>
        public async Task<bool> DeleteConnection(UserInfo userInfo, string c9RefNum)
        {
            var requestData = new Dictionary<string, string>
            {
                { "cmd", "vc" },
                { "action", "connection" },
                { "c9RefNum", c9RefNum }
            };
            var response = await _restCallService.DeleteAsync(requestData);

            if (!response.IsSuccessStatusCode)
            {
                _logService.Error("Delete connection task failed to download " + response.ReasonPhrase);
                _notificationService.Publish("Unable to delete connection.", NotificationLevel.Warning);
                return false;
            }

            _logService.Info("Delete connection task completed.");

            // need to refresh the buttons
            var button = userInfo.ButtonArr.FirstOrDefault(x => x != null && string.Equals(x.C9RefNum, c9RefNum));
            if (button != null)
            {
                userInfo.ButtonArr.Remove(button);
            }

            var pendingButton = _paginationService
                .GetPendingButtons()
                .FirstOrDefault(b => b.C9RefNum == c9RefNum);

            if (pendingButton != null)
            {
                _paginationService.RemovePendingButton(c9RefNum);
            }

            var connectionVm = AllConnections.FirstOrDefault(x => string.Equals(x.C9RefNum, c9RefNum));
            if (connectionVm == null)
            {
                _logService.Warn("Unable to find Connection c9RefNum:" + c9RefNum);
                return false;
            }

            this.AllConnections.Remove(connectionVm);
            _eventAggregator.GetEvent<ButtonDeleted>().Publish(c9RefNum);
            return true;
        }

        #region Private Methods

        /// <summary>
        /// A lazy iterator: each connection is mapped only when the caller enumerates it, and the
        /// missing-status warning is published only after enumeration reaches the end. Intercom
        /// DTOs become IntercomConnectionViewModel. Any connection whose approval status does not
        /// convert is logged and left out.
        /// </summary>
        private IEnumerable<ConnectionViewModel> DtoToModels(IEnumerable<FirmConnectionsWithGroups> connections, ButtonArr[] existingButtons)
        {
            var noStatus = false;

            foreach (var connection in connections)
            {
                var connectionVm = connection is IntercomConnectionDto intercomConnection ? new IntercomConnectionViewModel(intercomConnection) : new ConnectionViewModel(connection.Map());
                var connectionState = connection.ApprovalStatus.ToConnectionStateEnum();
                if (!connectionState.HasValue)
                {
                    _logService.Error($"Connections without approval status found: {connection.C9RefNum}");
                    noStatus = true;
                    continue;
                }
                
                connectionVm.State = connectionState.Value;

                // A button with the same C9RefNum (case-sensitive) marks the connection active and
                // copies the button's AllowFloat. With no button, AllowFloat keeps the view
                // model's own default.
                var button = existingButtons.FirstOrDefault(b => b.C9RefNum == connection.C9RefNum);
                connectionVm.IsActive = button != null;
                if (button != null)
                {
                    connectionVm.IsActive = true;
                    connectionVm.AllowFloat = button.AllowFloat;
                }
                
                yield return connectionVm;
            }

            // Runs only when the whole sequence has been enumerated. If the caller stops early, no
            // warning is published.
            if (noStatus)
            {
                _notificationService.Publish("Some connections are missing approval status. They will not appear in Trader.", NotificationLevel.Warning);
            }
        }

        /// <summary>
        /// Maps every TV audio entry without dropping any, because ConvertToConnectionState returns
        /// a state directly instead of a nullable one. AllowFloat is forced to false whether or not
        /// a button exists.
        /// </summary>
        private IEnumerable<ConnectionViewModel> TvAudioDtoToModels(NonMulticastTVAudioConnections tvAudioConnections, ButtonArr[] existingButtons)
        {
            foreach (var connection in tvAudioConnections.NonMulticastTVAudioConnection)
            {
                var connectionModel = new ConnectionViewModel(connection.Map());
                connectionModel.State = connection.ApprovalState.ConvertToConnectionState();
                
                var button = existingButtons.FirstOrDefault(b => b.C9RefNum == connection.C9RefNum);
                connectionModel.IsActive = button != null;
                connectionModel.AllowFloat = false;
                
                yield return connectionModel;
            }

        }

        /// <summary>
        /// Prepares the position view model in Connection mode before the window opens, so the
        /// window has the connection when it shows.
        /// </summary>
        private void OnSubscribe(ConnectionViewModel connection)
        {
            _buttonPositionViewModel.Setup(connection, ButtonPositionalMode.Connection);
            _eventAggregator.GetEvent<OpenChildWindow>().Publish(typeof(ButtonPositionView));
        }

        /// <summary>
        /// Marks the connection inactive and recomputes pages only after Unsubscribe reports
        /// success, so a failed delete leaves the view unchanged.
        /// </summary>
        private async Task OnUnsubscribe(ConnectionViewModel connection)
        {
            // remove related button
            var success = await Unsubscribe(connection.C9RefNum);
            if (!success)
            {
                return;
            }

            connection.IsActive = false;
            SetConnectionToPage();
        }

        /// <summary>
        /// Fetches the standard firm connections. Each fetcher below differs only in the cmd value
        /// it sends, and the TV audio one uses the protobuf service.
        /// </summary>
        private async Task<StatusResponse<FirmConnectionsWithGroups>> GetStandardConnections(CancellationTokenSource cancellationTokenSource)
        {
            var requestData = new Dictionary<string, string>
            {
                { "cmd", "vcInst" },
                { "action", "connection" }
            };

            return await _restCallService.GetAsync<FirmConnectionsWithGroups>(requestData, cancellationTokenSource: cancellationTokenSource);
        }

        private async Task<StatusResponse<FirmConnectionsWithGroups>> GetHootConnections(CancellationTokenSource cancellationTokenSource)
        {
            var requestData = new Dictionary<string, string>
            {
                { "cmd", "nonMulticastHoot" },
                { "action", "connection" }
            };

            return await _restCallService.GetAsync<FirmConnectionsWithGroups>(requestData, cancellationTokenSource: cancellationTokenSource);
        }

        /// <summary>
        /// Unlike the other three fetches, this request goes through the protobuf service, and its
        /// reply type holds a nested list of connections.
        /// </summary>
        private async Task<StatusResponse<NonMulticastTVAudioConnections>> GetTvAudioConnections(CancellationTokenSource cancellationTokenSource)
        {
            var requestData = new Dictionary<string, string>
            {
                { "cmd", "nonmulticasttvaudio" },
                { "action", "connection" }
            };
            return await _protobufService.GetAsync<NonMulticastTVAudioConnections>(requestData, cancellationTokenSource: cancellationTokenSource);
        }

        private async Task<StatusResponse<IntercomConnectionDto>> GetIntercomConnections(CancellationTokenSource cancellationTokenSource)
        {
            var requestData = new Dictionary<string, string>
            {
                { "cmd", "icmConnection" },
                { "action", "connection" }
            };

            return await _restCallService.GetAsync<IntercomConnectionDto>(requestData, cancellationTokenSource: cancellationTokenSource);
        }

        /// <summary>
        /// Adds an incoming connection unless one with the same C9RefNum (case-sensitive) is
        /// already listed, in which case the existing entry is kept and the new object is not
        /// added. The position window opens only for Approved or Unapproved states; for other
        /// states the connection is only listed.
        /// </summary>
        private void OnActionIncomingConnection(ConnectionViewModel connection)
        {
            // Check if  connection is already in the list
            var existingConnection =
                AllConnections.FirstOrDefault(x => string.Equals(x.C9RefNum, connection.C9RefNum));
            if (existingConnection == null)
            {
                // Add the button if not already in the list
                AllConnections.Add(connection);
            }


            // gets incoming invite
            // sets up the button view for this invite
            if (connection.State == ConnectionState.Approved || connection.State == ConnectionState.Unapproved)
            {
                _buttonPositionViewModel.Setup(connection, ButtonPositionalMode.Invitation);
                _eventAggregator.GetEvent<OpenChildWindow>().Publish(typeof(ButtonPositionView));
            }
            
        }


        /// <summary>
        /// Sends the delete for one button and converts the HTTP reply into a StatusResponse, whose
        /// Status is what Unsubscribe checks against 200.
        /// </summary>
        private async Task<StatusResponse> DeleteButton(int buttonId, string username)
        {
            var requestValues = new Dictionary<string, string>
            {
                { "cmd", "button" },
                { "action", "user" },
                { "id", buttonId.ToString() },
                { "username", username }
            };

            var deleteButtonResponse = await _restCallService.DeleteAsync(requestValues);
            return _restCallService.HttpResponseMessageToStatusResponse(deleteButtonResponse);
        }

        /// <summary>
        /// Clears the startup pending list; this class does not otherwise add to or read from that
        /// list.
        /// </summary>
        public void OnLogOff()
        {
            StartupPendingConnections.Clear();
        }

        #endregion

        /// <summary>
        /// Unlike LoadAsync, a failed source does not fail the whole load: successful sources are
        /// merged and failed ones are skipped. It returns the models to the caller and leaves
        /// AllConnections unchanged. A cancelled load yields an empty sequence.
        /// </summary>
        public Task<IEnumerable<ConnectionViewModel>> LoadSlimAsync(CancellationTokenSource cancellationTokenSource)
        {
            var firmConnectionTask = GetStandardConnections(cancellationTokenSource);
            var intercomConnectionTask = GetIntercomConnections(cancellationTokenSource);
            var hootConnectionTask = GetHootConnections(cancellationTokenSource);
            var tvAudioConnectionTask = GetTvAudioConnections(cancellationTokenSource);

            // The continuation runs only after all four tasks finish. Reading Result on a faulted
            // task throws inside the continuation, and that exception ends up in the returned
            // task.
            return _taskFactory.WhenAll(firmConnectionTask, intercomConnectionTask, hootConnectionTask, tvAudioConnectionTask)
                .ContinueWith(_ =>
                {
                    if (cancellationTokenSource?.IsCancellationRequested ?? false)
                    {
                        return Enumerable.Empty<ConnectionViewModel>();
                    }

                    IList<FirmConnectionsWithGroups> connections = null;

                    if (firmConnectionTask.Result.IsSuccessStatusCode)
                    {
                        connections = firmConnectionTask.Result
                            .Data
                            .Where(d => CallButtonTypes.GetCallType(d.C9RefNum) != CallType.IntercomMusicToInternetAudio)
                            .ToList();
                    }

                    if (intercomConnectionTask.Result.IsSuccessStatusCode)
                    {
                        // When the firm call failed, the intercom list starts the merge and is
                        // cast to the base DTO type. For example, if the firm call fails, intercom
                        // returns 3 and hoot returns 2, the result holds up to 5 after Union.
                        connections = connections == null
                            ? intercomConnectionTask.Result.Data.OfType<FirmConnectionsWithGroups>().ToList()
                            : connections.Union(intercomConnectionTask.Result.Data).ToList();
                    }

                    if (hootConnectionTask.Result.IsSuccessStatusCode)
                    {
                        connections = connections == null
                            ? hootConnectionTask.Result.Data.ToList()
                            : connections.Union(hootConnectionTask.Result.Data).ToList();
                    }

                    // With all three sources failing, an empty list is used so DtoToModels yields
                    // nothing instead of throwing.
                    if (connections == null)
                    {
                        connections = new List<FirmConnectionsWithGroups>();
                    }

                    // Null slots are skipped, as in LoadAsync. A null entry would throw inside
                    // DtoToModels's button lookup.
                    var existingButtons = _userInfoCacheService.Value.ButtonArr.Where(x => x != null).ToArray();
                    // The returned sequence is lazy: mapping and the missing-status warning happen
                    // each time the caller enumerates it, not inside this continuation.
                    return DtoToModels(connections, existingButtons);
                });
        }
    }
}
