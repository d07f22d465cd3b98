/*
 * Loads a user's connections from four backend lists, turns them into view models in
 * AllConnections, and carries out subscribe, unsubscribe, approval and delete actions against the
 * backend. LoadAsync and LoadSlimAsync start the standard, intercom, hoot and TV audio fetches
 * together and wait on all of them. DtoToModels and TvAudioDtoToModels then build the view models,
 * marking a connection active when the cached ButtonArr already holds a button with its ref. The
 * actions keep three stores in step: the cached ButtonArr, the pagination service's pending
 * buttons and AllConnections. When a button or connection is removed, a ButtonDeleted event is
 * published so that other views can follow.
 */
namespace QuabeVia.Components.RequestInvitation
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using C9Logging.Contracts;
    using MineTra.Contracts;
    using DrariRia.Dto;
    using DrameNix.Common;
    using DrameNix.Common.Authentication;
    using DrameNix.Common.Community;
    using DrameNix.Common.Components.ConnectionAmountControl;
    using DrameNix.Common.Components.Core;
    using DrameNix.Common.Components.Gateway;
    using DrameNix.Common.Components.Notifications;
    using DrameNix.Common.Components.RestCall;
    using DrameNix.Common.Components.UserPreferences;
    using DrameNix.Common.Concurrency;
    using DrameNix.Common.DialPadState;
    using DrameNix.Common.Events;
    using DrameNix.Common.Models;
    using DrameNix.Common.Models.Groups;
    using DrameNix.Common.ProductType;
    using DrameNix.Contracts.Pagination;
    using QuabeVia.Components.Authentication;
    using QuabeVia.Components.CloudSFU;
    using QuabeVia.Components.Community;
    using QuabeVia.Events;
    using DrameNix.Common.Extensions;
    using Prism.Commands;
    using Prism.Events;
    using Prism.Mvvm;

    /// <summary>
    /// Registered as ILoginAware, so LogOff is its hook for clearing per-session state, and
    /// BindableBase lets it take part in Prism view model binding.
    /// </summary>
    public class ButtonConnectionManager
        : BindableBase
        , IButtonConnectionManager
        , ILoginAware
    {
        private readonly ILogService _logService;
        private readonly IRestCallService _restCallService;
        /// <summary>
        /// Used only for the TV audio fetch; the other three lists come through _restCallService.
        /// </summary>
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
        private readonly ITraderProductTypeService _traderProductTypeService;

        public ButtonConnectionManager(
            ILogService logService,
            IRestCallService restCallService,
            ITaskFactory taskFactory,
            IUserInfoCacheService userInfoCacheService,
            IEventAggregator eventAggregator,
            IButtonPositionViewModel buttonPositionViewModel,
            IConnectionCountController connectionCountController,
            ISfuService sfuService,
            INotificationService notificationService,
            IPaginationService paginationService,
            IInvitationService invitationService,
            IProtobufService protobufService,
            IUserPreferenceCacheService userPreferenceCacheService,
            ITraderProductTypeService traderProductTypeService)
        {
            this._logService = logService;
            this._restCallService = restCallService;
            this._protobufService = protobufService;
            this._taskFactory = taskFactory;
            this._userInfoCacheService = userInfoCacheService;
            this._eventAggregator = eventAggregator;
            this._buttonPositionViewModel = buttonPositionViewModel;
            this._connectionCountController = connectionCountController;
            this._sfuService = sfuService;
            this._notificationService = notificationService;
            this._paginationService = paginationService;
            this._invitationService = invitationService;
            this._userPreferenceCacheService = userPreferenceCacheService;
            this._traderProductTypeService = traderProductTypeService;
            // Starts empty so that bindings have a collection before LoadAsync runs; LoadAsync
            // later replaces the whole instance instead of filling this one.
            this.AllConnections = new ObservableCollection<IConnectionViewModel>();
            this.SubscribeCommand = new DelegateCommand<ConnectionViewModel>(this.OnSubscribe);
            this.UnsubscribeCommand = new DelegateCommand<ConnectionViewModel>(async c => await this.OnUnsubscribe(c));
            this.ActionIncomingConnection = new DelegateCommand<ConnectionViewModel>(this.OnActionIncomingConnection);
            // Hands this manager to the position view model before any command can open the
            // position window.
            this._buttonPositionViewModel.Init(this);
            this.StartupPendingConnections = new List<IConnectionViewModel>();
        }

        public async Task<bool> LoadAsync(bool isLogin, CancellationTokenSource cancellationTokenSource)
        {
            // All four requests start before any of them is awaited, so they run at the same time
            // and share one cancellation source.
            var firmConnectionTask = this.GetStandardConnections(cancellationTokenSource);
            var intercomConnectionTask = this.GetIntercomConnections(cancellationTokenSource);
            var hootConnectionTask = this.GetHootConnections(cancellationTokenSource);
            var tvAudioConnectionTask = this.GetTvAudioConnections(cancellationTokenSource);

            await this._taskFactory.WhenAll(firmConnectionTask, intercomConnectionTask, hootConnectionTask, tvAudioConnectionTask);

            var firmConnectionResponse = firmConnectionTask.Result;
            var intercomConnectionResponse = intercomConnectionTask.Result;
            var hootConnectionResponse = hootConnectionTask.Result;
            var tvAudioConnectionResponse = tvAudioConnectionTask.Result;


            // The load is all or nothing: one cancelled, failed or null list returns false and
            // leaves AllConnections as it was, since nothing has been assigned yet.
            if (cancellationTokenSource?.IsCancellationRequested == true ||
                firmConnectionResponse.IsSuccessStatusCode == false ||
                intercomConnectionResponse.IsSuccessStatusCode == false ||
                hootConnectionResponse.IsSuccessStatusCode == false ||
                tvAudioConnectionResponse.IsSuccessStatusCode == false ||
                firmConnectionResponse.Data == null ||
                intercomConnectionResponse.Data == null ||
                hootConnectionResponse.Data == null ||
                tvAudioConnectionResponse.Data == null)
            {
                return false;
            }

            // Standard connections whose ref maps to AudioBroadcast are dropped, and Union then
            // removes duplicates by default equality. For example, 5 standard DTOs with 1
            // broadcast, plus 2 intercom and 1 hoot, give 7 DTOs when none of them are equal.
            var allDto = firmConnectionResponse.Data.Where(d => CallButtonTypes.GetCallType(d.C9RefNum) != CallType.AudioBroadcast)
                         .Union(intercomConnectionResponse.Data)
                         .Union(hootConnectionResponse.Data)
                         .ToList();

            // Null slots in the cached button array are skipped so that the ref lookups in the
            // DtoToModels methods do not meet a null.
            var existingButtons = this._userInfoCacheService.Value.ButtonArr.Where(x => x != null).ToArray();
            // Building the collection enumerates DtoToModels completely, so its missing-status
            // notification is published here, during the load.
            this.AllConnections = new ObservableCollection<IConnectionViewModel>(this.DtoToModels(allDto, existingButtons));
            // Only the first TV audio DTO is read. An empty list adds no TV audio connections.
            var tvAudioConnections = tvAudioConnectionResponse.Data.FirstOrDefault();
            if (tvAudioConnections != null)
            {
                this.AllConnections.AddRange(this.TvAudioDtoToModels(tvAudioConnections, existingButtons));
            }

            // At login only the approval rule is checked; pages are assigned to connections only
            // on a later reload.
            if (isLogin)
            {
                if (this._userInfoCacheService.Value.ReadOnlySettings.EnableConnectionApproval == false)
                {
                    // When approval is turned off, every returned connection is expected to be
                    // Approved, and any other state is logged as fatal without stopping the load.
                    if (this.AllConnections.Any(x => x.State != ConnectionState.Approved))
                    {
                        this._logService.Fatal("Request Approval turned off, Connection with non Approved state returned from backend at login. All Connections should be Approved state.");
                    }
                }
            }
            else
            {
                this.SetConnectionToPage();
            }

            return true;
        }

        /// <summary>
        /// Does nothing until the pagination service has at least one page; otherwise each
        /// connection's SelectedPage is looked up by its ref.
        /// </summary>
        public void SetConnectionToPage()
        {
            if (!this._paginationService.Pages.Any())
            {
                return;
            }

            foreach (var conn in this.AllConnections)
            {
                conn.SelectedPage = this._paginationService.GetPage(conn.C9RefNum);
            }
        }

        public ObservableCollection<IConnectionViewModel> AllConnections { get; private set; }

        public ICommand SubscribeCommand { get; }

        public ICommand UnsubscribeCommand { get; }

        public ICommand ActionIncomingConnection { get; }

        public List<IConnectionViewModel> StartupPendingConnections { get; }

        /// <summary>
        /// Places an Approved connection that has no button yet on the given page. A connection
        /// that is not Approved, or whose ref already has a button (matched case-sensitively), is
        /// left alone.
        /// </summary>
        private async void AddConnectionToPage(IConnectionPage selectedPage, IConnectionViewModel connectionViewModel)
        {
            if (connectionViewModel.State != ConnectionState.Approved ||
                this._userInfoCacheService.Value.ButtonArr.Any(x => x != null && string.Equals(x.C9RefNum, connectionViewModel.C9RefNum)))
            {
                return;
            }

            var connection = connectionViewModel.Connection;

            var addedButton = await this._invitationService.SetupButton(
                                  this._userInfoCacheService.Value,
                                  connection.ButtonLabel,
                                  connection.GroupId,
                                  connection.GroupName,
                                  connection.VcId,
                                  CallButtonTypes.VcType(connection.C9RefNum),
                                  connection.VcInstId,
                                  connection.C9RefNum,
                                  connectionViewModel.FeFirmId,
                                  selectedPage.Page,
                                  addToLayout: true,
                                  connectionViewModel.IsPeerToPeer,
                                  connection.GlobalMuteExcluded);

            // The view model and the invite list change only when SetupButton returns a button; a
            // null result leaves the connection inactive with its invite kept.
            if (addedButton != null)
            {
                connectionViewModel.IsActive = true;
                connectionViewModel.AllowFloat = true;
                this._invitationService.RemoveInvite(connectionViewModel.Connection.VcInstId);
            }
        }

        /// <summary>
        /// Asks the backend to approve the connection's VC instance, then routes the result.
        /// Pending adds a pending button to the page, Approved places a real button, and an error
        /// response shows a denied or failed notice.
        /// </summary>
        public async Task RequestApproval(IConnectionPage selectedPage, IConnectionViewModel connectionViewModel)
        {
            // A connection that already has a button on the layout needs no approval, so nothing
            // is sent.
            if (this._userInfoCacheService.Value.ButtonArr.Any(x => x != null && string.Equals(x.C9RefNum, connectionViewModel.C9RefNum)))
            {
                return;
            }

            var parameters = new Dictionary<string, string>
            {
                { "cmd", "RequestApproval" },
                { "vcInstId", connectionViewModel.Connection.VcInstId.ToString() },
            };
            var response = await this._restCallService.PostAsync<ApprovalRequestResponse>(
                               parameters,
                               errorMsgWhenFailDeserialize: $"Error when requesting approval for vcinst {connectionViewModel.Connection.VcInstId}");

            // Only the first status in the response is read. A null Data or Status gives null,
            // which on a success response changes nothing and on a failure shows the generic
            // failure notice.
            var statusFromResponse = response.Data?.Select(d => d.Status?.ToConnectionStateEnum()).FirstOrDefault();
            if (response.IsSuccessStatusCode)
            {
                if (statusFromResponse == ConnectionState.Pending)
                {
                    // Ref matching is case-insensitive here, so a pending button that differs only
                    // in case is not added twice.
                    if (!_paginationService.GetPendingButtons().Any(b => string.Equals(b.C9RefNum, connectionViewModel.C9RefNum, StringComparison.InvariantCultureIgnoreCase)))
                    {
                        _paginationService.AddPendingButtonToPage(connectionViewModel.ToInvitationConnection(), selectedPage.Page);
                        _invitationService.RemoveInvite(connectionViewModel.Connection.VcInstId);
                    }
                }
                else if (statusFromResponse == ConnectionState.Approved)
                {
                    // Not awaited, because AddConnectionToPage is async void. The state is set
                    // first, as AddConnectionToPage places only an Approved connection.
                    connectionViewModel.State = ConnectionState.Approved;
                    this.AddConnectionToPage(selectedPage, connectionViewModel);
                }
            }
            else
            {
                // Denied is recognised only on a non-success response; a success response carrying
                // Denied falls through to the state update below.
                if (statusFromResponse == ConnectionState.Denied)
                {
                    this._notificationService.Publish("Connection request denied", NotificationLevel.Error);
                }
                else
                {
                    this._notificationService.Publish("Connection request failed", NotificationLevel.Error);
                }
            }

            // Any status returned is copied to the view model in every branch, failures included,
            // so the view shows what the backend reports.
            if (statusFromResponse.HasValue)
            {
                connectionViewModel.State = statusFromResponse.Value;
            }
        }

        /// <summary>
        /// Removes the user's button for the ref on the backend and then in the cache. Ref matching
        /// is case-insensitive, and failures are logged, shown as a notification, and returned as
        /// false.
        /// </summary>
        public async Task<bool> Unsubscribe(string c9Ref)
        {
            var button = this._userInfoCacheService.Value.ButtonArr.FirstOrDefault(x => x != null && string.Equals(x.C9RefNum, c9Ref, StringComparison.InvariantCultureIgnoreCase));

            if (button is null)
            {
                var message = "No button with given C9RefNum: " + c9Ref + " found.";
                this._logService.Error(message);
                this._notificationService.Publish(message, NotificationLevel.Error);
                return false;
            }

            var response = await this.DeleteButton(button.Id, this._userInfoCacheService.Value.UserName);

            // Only a status of exactly 200 counts as success; the cache and listeners are left
            // untouched on any other code.
            if (response.Status != 200)
            {
                var message = "Unable to delete button with C9RefNum: "
                              + c9Ref + " response: " + response.StatusMsg;
                this._logService.Error(message);
                this._notificationService.Publish(message, NotificationLevel.Error);
                return false;
            }

            // The cached button is removed only after the backend confirms, so a failed delete
            // leaves the local layout matching the server.
            _userInfoCacheService.Value.ButtonArr.Remove(button);
            this._eventAggregator.GetEvent<ButtonDeleted>().Publish(c9Ref);
            this._logService.Info("Button deletion completed for C9RefNum: " + c9Ref + ".");
            return true;
        }

        /// <summary>
        /// Deletes the connection itself on the backend, then removes the ref's button from the
        /// given UserInfo, its pending button, and its entry in AllConnections.
        /// </summary>
        public async Task<bool> DeleteConnection(UserInfo userInfo, string c9RefNum)
        {
            var parameters = new Dictionary<string, string>
            {
                { "cmd", "vc" },
                { "action", "connection" },
                { "c9RefNum", c9RefNum },
            };
            HttpResponseMessage response = await this._restCallService.DeleteAsync(parameters);
            if (!response.IsSuccessStatusCode)
            {
                this._logService.Error($"Delete connection task failed to download {response.ReasonPhrase}");
                this._notificationService.Publish("Unable to delete connection.", NotificationLevel.Error);
                return false;
            }

            this._logService.Info("Delete connection task completed.");

            // Matching here is case-sensitive, unlike Unsubscribe.
            var button = userInfo.ButtonArr.FirstOrDefault(x => x != null && string.Equals(x.C9RefNum, c9RefNum));
            if (button != null)
            {
                userInfo.ButtonArr.Remove(button);
            }

            if (this._paginationService.GetPendingButtons().FirstOrDefault(b => b.C9RefNum == c9RefNum) != null)
            {
                this._paginationService.RemovePendingButton(c9RefNum);
            }

            var connection = this.AllConnections.FirstOrDefault(x => string.Equals(x.C9RefNum, c9RefNum));
            // Returns false when the connection is not in AllConnections, even though the backend
            // delete and the local button and pending removals have already happened; no
            // ButtonDeleted event is published in that case.
            if (connection is null)
            {
                this._logService.Warn("Unable to find Connection c9RefNum:" + c9RefNum);
                return false;
            }

            this.AllConnections.Remove(connection);
            _eventAggregator.GetEvent<ButtonDeleted>().Publish(c9RefNum);
            return true;
        }

        /// <summary>
        /// Builds each view model lazily: intercom DTOs get the intercom view model and all others
        /// the general one. A DTO whose approval status cannot be mapped is logged and skipped,
        /// never yielded.
        /// </summary>
        private IEnumerable<QuabeVia.Components.Community.ConnectionViewModel> DtoToModels(IEnumerable<FirmConnectionsWithGroups> connections, ButtonArr[] existingButtons)
        {
            var noStatus = false;
            foreach (var connection in connections)
            {
                ConnectionViewModel c = connection is IntercomConnectionDto icm
                    ? new C9CallTypes.Intercom.Wpf.Community.IntercomConnectionViewModel(icm)
                    : new ConnectionViewModel(connection.Map());

                // Compares refs with ==, so the match with existing buttons is ordinal and
                // case-sensitive.
                var existingButton = existingButtons.FirstOrDefault(b => b.C9RefNum == connection.C9RefNum);


                ConnectionState? connectionState = connection.ApprovalStatus.ToConnectionStateEnum();
                if (!connectionState.HasValue)
                {
                    this._logService.Error("Connections without approval status found: " + connection.C9RefNum);
                    noStatus = true;
                }
                else
                {
                    c.State = connectionState.Value;
                    // A connection counts as active when a button with its ref exists; AllowFloat
                    // is then taken from that button, and otherwise keeps the view model's own
                    // default.
                    c.IsActive = existingButton != null;

                    if (existingButton != null)
                    {
                        c.IsActive = true;
                        c.AllowFloat = existingButton.AllowFloat;
                    }

                    yield return c;
                }
            }

            // The single notification comes only after the loop ends, so it is published when a
            // caller enumerates to the end, not when the method is called.
            if (noStatus)
            {
                this._notificationService.Publish("Some connections are missing approval status. They will not appear in Trader.", NotificationLevel.Error);
            }
        }

        /// <summary>
        /// Maps TV audio entries with a separate state conversion, and no entry is skipped for a
        /// missing status. These connections are never allowed to float, even when a button exists.
        /// </summary>
        private IEnumerable<ConnectionViewModel> TvAudioDtoToModels(NonMulticastTVAudioConnections tvAudioConnections, ButtonArr[] existingButtons)
        {
            foreach (var connection in tvAudioConnections.NonMulticastTVAudioConnection)
            {
                var c = new ConnectionViewModel(connection.Map());
                c.State = connection.ApprovalState.ToConnectionState();

                var existingButton = existingButtons.FirstOrDefault(b => b.C9RefNum == connection.C9RefNum);
                c.IsActive = existingButton != null;

                c.AllowFloat = false;
                yield return c;
            }
        }

        /// <summary>
        /// Opens the position window in Connection mode, so the user can choose where the new
        /// button goes.
        /// </summary>
        private void OnSubscribe(QuabeVia.Components.Community.ConnectionViewModel connection)
        {
            this._buttonPositionViewModel.Setup(connection, ButtonPositionalMode.Connection);
            this._eventAggregator.GetEvent<OpenChildWindow>().Publish(typeof(ButtonPositionView));
        }

        /// <summary>
        /// The connection is marked inactive and pages are reassigned only after a successful
        /// unsubscribe; on failure Unsubscribe has already notified the user.
        /// </summary>
        private async Task OnUnsubscribe(QuabeVia.Components.Community.ConnectionViewModel connection)
        {
            if (!await this.Unsubscribe(connection.C9RefNum))
            {
                return;
            }

            connection.IsActive = false;
            this.SetConnectionToPage();
        }

        /// <summary>
        /// Each fetch method sends a cmd naming its list, with action set to connection. The
        /// callers read IsSuccessStatusCode and Data from the result.
        /// </summary>
        private async Task<StatusResponse<FirmConnectionsWithGroups>> GetStandardConnections(CancellationTokenSource cancellationTokenSource)
        {
            var parameters = new Dictionary<string, string>
                            {
                                { "cmd", "vcInst" },
                                { "action", "connection" },
                            };
            return await this._restCallService.GetAsync<FirmConnectionsWithGroups>(parameters, null, cancellationTokenSource: cancellationTokenSource);
        }

        private async Task<StatusResponse<FirmConnectionsWithGroups>> GetHootConnections(CancellationTokenSource cancellationTokenSource)
        {
            var parameters = new Dictionary<string, string>
                            {
                                { "cmd", "nonMulticastHoot" },
                                { "action", "connection" },
                            };
            return await this._restCallService.GetAsync<FirmConnectionsWithGroups>(parameters, null, cancellationTokenSource: cancellationTokenSource);
        }

        private async Task<StatusResponse<NonMulticastTVAudioConnections>> GetTvAudioConnections(CancellationTokenSource cancellationTokenSource)
        {
            var parameters = new Dictionary<string, string>
                            {
                                { "cmd", "nonmulticasttvaudio" },
                                { "action", "connection" },
                            };

            // TV audio is fetched through the protobuf service and returns a wrapper DTO whose
            // inner list holds the connections.
            return await this._protobufService.GetAsync<NonMulticastTVAudioConnections>(parameters, null, cancellationTokenSource: cancellationTokenSource);
        }

        private async Task<StatusResponse<IntercomConnectionDto>> GetIntercomConnections(CancellationTokenSource cancellationTokenSource)
        {
            var parameters = new Dictionary<string, string>
                            {
                                { "cmd", "icmConnection" },
                                { "action", "connection" },
                            };
            return await this._restCallService.GetAsync<IntercomConnectionDto>(parameters, null, cancellationTokenSource: cancellationTokenSource);
        }

        /// <summary>
        /// Adds the incoming connection to AllConnections if its ref is new, matching
        /// case-sensitively. The position window opens only for Approved or Unapproved connections, so
        /// other states are just recorded.
        /// </summary>
        private void OnActionIncomingConnection(QuabeVia.Components.Community.ConnectionViewModel connection)
        {
            if (this.AllConnections.FirstOrDefault(x => string.Equals(x.C9RefNum, connection.C9RefNum)) == null)
            {
                AllConnections.Add(connection);
            }

            if (connection.State == ConnectionState.Approved || connection.State == ConnectionState.Unapproved)
            {
                _buttonPositionViewModel.Setup(connection, ButtonPositionalMode.Invitation);
                _eventAggregator.GetEvent<OpenChildWindow>().Publish(typeof(ButtonPositionView));
            }
        }

        /// <summary>
        /// Deletes the user's button by id and converts the HTTP reply into a StatusResponse, whose
        /// Status the caller compares to 200.
        /// </summary>
        private async Task<DrameNix.Common.Models.StatusResponse> DeleteButton(int buttonId, string username)
        {
            var parameters = new Dictionary<string, string>
            {
                { "cmd", "button" },
                { "action", "user" },
                { "id", buttonId.ToString() },
                { "username", username },
            };
            var response = await this._restCallService.DeleteAsync(parameters);
            return this._restCallService.HttpResponseMessageToStatusResponse(response);
        }

        /// <summary>
        /// Nothing needs doing at login, so Login and LoginAsync are empty and the async one
        /// returns an already completed task.
        /// </summary>
        public void Login()
        {
        }

        public Task LoginAsync()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Clears the startup pending list, so its entries do not carry over into the next session.
        /// </summary>
        public void LogOff()
        {
            StartupPendingConnections.Clear();
        }

        public Task LogOffAsync()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// A lighter load that returns view models without touching AllConnections, pages or the
        /// approval check. A failed list is skipped rather than failing the whole load, and
        /// cancellation returns an empty sequence.
        /// </summary>
        public Task<IEnumerable<IConnectionViewModel>> LoadSlimAsync(CancellationTokenSource cancellationTokenSource)
        {
            var firmConnectionTask = this.GetStandardConnections(cancellationTokenSource);
            var intercomConnectionTask = this.GetIntercomConnections(cancellationTokenSource);
            var hootConnectionTask = this.GetHootConnections(cancellationTokenSource);
            var tvAudioConnectionTask = this.GetTvAudioConnections(cancellationTokenSource);
            return this._taskFactory.WhenAll(firmConnectionTask, intercomConnectionTask, hootConnectionTask, tvAudioConnectionTask)
                       .ContinueWith(
                           x =>
                           {
                               if (cancellationTokenSource?.IsCancellationRequested ?? false)
                               {
                                   return Enumerable.Empty<IConnectionViewModel>();
                               }

                               // allDto stays null until the first successful list arrives, so
                               // each later list either starts it or is unioned into it. If all
                               // three fail, an empty list is used.
                               IList<FirmConnectionsWithGroups> allDto = null;
                               if (firmConnectionTask.Result.IsSuccessStatusCode)
                               {
                                   allDto = firmConnectionTask.Result.Data.Where(d => CallButtonTypes.GetCallType(d.C9RefNum) != CallType.AudioBroadcast).ToList();
                               }

                               if (intercomConnectionTask.Result.IsSuccessStatusCode)
                               {
                                   // The intercom DTOs are cast to the base DTO type with OfType,
                                   // so that they can start the combined list.
                                   allDto = allDto == null
                                                ? intercomConnectionTask.Result.Data.OfType<FirmConnectionsWithGroups>().ToList()
                                                : allDto.Union(intercomConnectionTask.Result.Data).ToList();
                               }

                               if (hootConnectionTask.Result.IsSuccessStatusCode)
                               {
                                   allDto = allDto == null
                                                ? hootConnectionTask.Result.Data.ToList()
                                                : allDto.Union(hootConnectionTask.Result.Data).ToList();
                               }

                               if (allDto == null)
                               {
                                   allDto = new List<FirmConnectionsWithGroups>();
                               }

                               // Null slots are filtered, as in LoadAsync, since a null entry in
                               // ButtonArr would throw during the lookup in DtoToModels.
                               var existingButtons = this._userInfoCacheService.Value.ButtonArr.Where(x => x != null).ToArray();
                               // The sequence is returned without being enumerated, so the mapping
                               // and its missing-status notification run when the caller reads the
                               // results.
                               return this.DtoToModels(allDto, existingButtons);
                           });
        }
    }
}
