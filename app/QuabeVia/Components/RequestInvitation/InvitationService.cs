/*
 * Keeps a list of incoming connection invitations bound to the dispatcher, and turns approved
 * connections into user buttons. InvitationInvoke works out which call-type groups to refresh and
 * starts one fetch per group in parallel. Those fetches run under a token linked to both the
 * caller's token and a shared service-level source. When all fetches succeed, it splices the
 * results into the current list, replacing only the call types fetched, sorts the list and raises
 * change events. Stop cancels that shared source, and the next refresh creates a new one.
 * CreateInvite posts a new connection and, once it is approved, goes through SetupButton, which
 * creates the user's button, caches it and publishes ButtonCreated.
 */
using C9CallTypes.RingDown.Contracts;
using C9CallTypes.ShoutDown.Contracts;
using C9Logging.Contracts;
using MineTra.Contracts;
using DrariRia.Dto;
using DrameNix.Common;
using DrameNix.Common.Community;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.Pagination;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.Extensions;
using DrameNix.Common.Models;
using DrameNix.Common.Models.Groups;
using DrameNix.Common.ProductType;
using DrameNix.Contracts.Pagination;
using QuabeVia.Components.Community;
using QuabeVia.Events;
using Prism.Events;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace QuabeVia.Components.RequestInvitation
{
    /// <summary>
    /// Derives from BindableBase so that replacing Invitations through SetProperty raises
    /// PropertyChanged for bindings.
    /// </summary>
    public class InvitationService : BindableBase, IInvitationService
    {
        private readonly ILogService _logService;
        private readonly IRestCallService _restCallService;
        private readonly IEventAggregator _eventAggregator;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        /// <summary>
        /// Shared cancellation source for every refresh. InvitationInvoke creates it lazily, and
        /// Stop cancels, disposes and clears it, so one Stop call cancels all refreshes running at
        /// that moment.
        /// </summary>
        private CancellationTokenSource _tokenSource;
        private readonly IUserInfoCacheService _userInfoCacheService;
        private readonly INotificationService _notificationService;
        private readonly IDispatcherProvider _dispatcherProvider;
        private readonly IPaginationService _paginationService;
        private readonly IProtobufService _protobufService;
        private readonly ITaskFactory _taskFactory;
        private readonly ITraderProductTypeService _traderProductTypeService;

        /// <summary>
        /// Raised with the whole replacement collection after each refresh that runs to completion.
        /// </summary>
        public event EventHandler<IList<IInvitationConnection>> InvitationsChanged;
        /// <summary>
        /// Raised once for each invitation whose button information was fetched successfully after
        /// a refresh.
        /// </summary>
        public event EventHandler<ButtonsChangedArgs> InvitationButtonsChanged;
        /// <summary>
        /// Raised by RemoveInvite after the invitation has left the collection.
        /// </summary>
        public event EventHandler<IInvitationConnection> InvitationRemoved;

        private ObservableCollection<IInvitationConnection> _invitations;
        private const string FailedCreateInviteMessage = "Failed to create an invite, please try again or contact support";

        public InvitationService(ILogService logService,
                                 IRestCallService restCallService,
                                 IEventAggregator eventAggregator,
                                 IUserPreferenceCacheService userPreferenceCacheService,
                                 IUserInfoCacheService userInfoCacheService,
                                 INotificationService notificationService,
                                 IDispatcherProvider dispatcherProvider,
                                 IPaginationService paginationService,
                                 IProtobufService protobufService,
                                 ITaskFactory taskFactory,
                                 ITraderProductTypeService traderProductTypeService)
        {
            _logService = logService;
            _restCallService = restCallService;
            _eventAggregator = eventAggregator;
            _userPreferenceCacheService = userPreferenceCacheService;
            _userInfoCacheService = userInfoCacheService;
            _notificationService = notificationService;
            _dispatcherProvider = dispatcherProvider;
            _paginationService = paginationService;
            _protobufService = protobufService;
            _taskFactory = taskFactory;
            _traderProductTypeService = traderProductTypeService;
            // Starts empty so that Invitations is never null before the first refresh, which uses
            // the current collection as the base for merging.
            Invitations = new ObservableCollection<IInvitationConnection>();
        }

        /// <summary>
        /// Types covered by a full refresh. GetInvitationsToUpdate folds Ringdown into Shoutdown,
        /// so a full refresh yields four fetch groups.
        /// </summary>
        private static readonly VirtualCircuitType[] CallTypesSupported =
            new VirtualCircuitType[]
            {
                VirtualCircuitType.Shoutdown,
                VirtualCircuitType.Ringdown,
                VirtualCircuitType.Intercom,
                VirtualCircuitType.Hoot,
                VirtualCircuitType.TvAudio
            };

        /// <summary>
        /// If a request contains any of these types, GetInvitationsToUpdate falls back to a full
        /// refresh instead of fetching just those types.
        /// </summary>
        private static readonly VirtualCircuitType[] CallTypesNotSupported =
            new VirtualCircuitType[]
            {
                VirtualCircuitType.CloudDialTone,
                VirtualCircuitType.GroupBroadcast,
                VirtualCircuitType.AudioBroadcast
            };

        /// <summary>
        /// Returns the distinct fetch groups for a refresh; null input means every supported type.
        /// Example: [Ringdown, Hoot, Shoutdown] becomes [Shoutdown, Hoot], because both shout and
        /// ring use one endpoint. An empty, non-null input yields no groups, so the refresh only
        /// re-sorts and republishes the current list.
        /// </summary>
        private IEnumerable<VirtualCircuitType> GetInvitationsToUpdate(IEnumerable<VirtualCircuitType> invitationsChanged = null)
        {
            // Maps Ringdown to Shoutdown, passes every other type through unchanged and then
            // removes duplicates. The result is lazy and is evaluated when InvitationInvoke
            // iterates it.
            IEnumerable<VirtualCircuitType> StandardizeTypes(IEnumerable<VirtualCircuitType> invitationTypes)
            {
                return invitationTypes.Select(x =>
                {
                    switch (x)
                    {
                        case VirtualCircuitType.Shoutdown:
                        case VirtualCircuitType.Ringdown:
                            return VirtualCircuitType.Shoutdown;
                        case VirtualCircuitType.Intercom:
                        case VirtualCircuitType.Hoot:
                        case VirtualCircuitType.TvAudio:
                            return x;
                        default:
                            if (CallTypesNotSupported.Contains(x))
                            {
                                // this condition shouldn't be possible. CallTypesNotSupported are filtered from this method.
                                return x;
                            }

                            return x;
                    }
                }).Distinct();
            }

            if (invitationsChanged == null) { return StandardizeTypes(CallTypesSupported); }

            // A single unsupported type anywhere in the request replaces the whole request with
            // the full supported set, after a warning.
            foreach (var invitationType in invitationsChanged)
            {
                if (CallTypesNotSupported.Contains(invitationType))
                {
                    _logService.Warn(
                        $"A request to update Invitations for {invitationType} was received, this is not supported. All supported call types will be updated instead.");
                    return StandardizeTypes(CallTypesSupported);
                }
            }

            return StandardizeTypes(invitationsChanged);
        }

        /// <summary>
        /// Returns true only when every started fetch completed and the button-info loop finished.
        /// It returns false when the product type cannot receive invitations, when any fetch
        /// faulted or was cancelled, or when ct is cancelled during the button-info loop. It throws
        /// unless called on the dispatcher thread, the thread on which it replaces Invitations and
        /// raises the events.
        /// </summary>
        public async Task<bool> InvitationInvoke(IEnumerable<VirtualCircuitType> invitationsChanged = null,
                                                 CancellationToken ct = default)
        {
            if (!_dispatcherProvider.Dispatcher.CheckAccess()) { throw new Exception("must be invoked from dispatcher"); }

            if (!_traderProductTypeService.CurrentProductType.AllowReceiveInvitations) { return false; }

            var invitationsToUpdate = GetInvitationsToUpdate(invitationsChanged);
            // Created lazily, so the first refresh after construction or after Stop gets a fresh
            // source.
            _tokenSource ??= new CancellationTokenSource();
            // Either the caller's ct or Stop cancels the fetches through this linked source. It is
            // disposed in the finally block once all fetches have settled.
            var linkedCts = CancellationTokenSource.CreateLinkedTokenSource(ct, _tokenSource.Token);
            // Each task stays null when its group is not requested. A null task becomes a
            // completed task for WhenAll and is skipped during the merge, so that group's existing
            // entries are kept.
            Task<StatusResponse<FirmConnectionsWithGroups>> strategyStandard = null;
            Task<StatusResponse<IntercomConnectionDto>> strategyIntercom = null;
            Task<StatusResponse<FirmConnectionsWithGroups>> strategyHoot = null;
            Task<StatusResponse<NonMulticastTVAudioConnections>> strategyTvAudio = null;
            foreach (var invitationType in invitationsToUpdate)
            {
                switch (invitationType)
                {
                    case VirtualCircuitType.Shoutdown:
                    case VirtualCircuitType.Ringdown:
                        // The standard endpoint is called only when the product type allows
                        // receiving shout and ring invitations. Otherwise no request is made and
                        // the current ShoutDown and RingDown entries stay as they are.
                        if (_traderProductTypeService.CurrentProductType.AllowReceiveShoutRingDownInvitations)
                        {
                            strategyStandard = GetStandardNewConnection(linkedCts);
                        }

                        break;
                    case VirtualCircuitType.Intercom:
                        strategyIntercom = GetIntercomNewConnection(linkedCts);
                        break;
                    case VirtualCircuitType.Hoot:
                        strategyHoot = GetHootNewConnection(linkedCts);
                        break;
                    case VirtualCircuitType.TvAudio:
                        strategyTvAudio = GetTVAudioNewConnection(linkedCts);
                        break;
                    // Any type not matched by the cases above is only logged; no fetch is started
                    // for it.
                    default:
                        if (CallTypesNotSupported.Contains(invitationType))
                        {
                            _logService.Warn(
                                $"This should not be possible. An unsupported invitation update of type {invitationType} is not being filtered by the previous statement.");
                        }
                        else
                        {
                            _logService.Warn($"The Invitation type {invitationType} should be handled explicitly.");
                        }

                        break;
                }
            }

            // Awaiting all groups together means a fault or cancellation in any one of them
            // returns false below, before anything is merged. No partial result reaches
            // Invitations.
            var strategyTasks = Task.WhenAll(
                strategyStandard ?? Task.CompletedTask,
                strategyIntercom ?? Task.CompletedTask,
                strategyHoot ?? Task.CompletedTask,
                strategyTvAudio ?? Task.CompletedTask);

            // Exceptions are swallowed here and handled instead by reading strategyTasks.Status,
            // which is final once the await returns.
            try
            {
                await strategyTasks;
            }
            catch
            {
            }
            finally
            {
                linkedCts.Dispose();
            }

            // After the await, only Canceled, Faulted or RanToCompletion can occur. The other
            // states listed share the merge path with RanToCompletion.
            switch (strategyTasks.Status)
            {
                case TaskStatus.Canceled:
                    return false;
                case TaskStatus.Faulted:
                    // WhenAll reports Faulted when any task faulted, even if others were
                    // cancelled, so this logs the message of each faulted fetch.
                    if (strategyTasks.Exception?.InnerExceptions != null)
                    {
                        foreach (var exception in strategyTasks.Exception.InnerExceptions)
                        {
                            _logService.Warn($"The following error was raised while reaching the Invitations endpoints: {exception.Message}");
                        }
                    }

                    return false;
                case TaskStatus.Created:
                case TaskStatus.WaitingToRun:
                case TaskStatus.Running:
                case TaskStatus.WaitingForChildrenToComplete:
                case TaskStatus.RanToCompletion:
                default:
                    // These are refs of the user's existing buttons plus the refs of pending
                    // buttons on pages. DtoToModels drops any invitation whose C9RefNum is already
                    // in either list.
                    var existingButtons = _userInfoCacheService.Value.ButtonArr.Select(b => b.C9RefNum).ToList();
                    var pendingButtons = _paginationService.GetPendingButtons().Select(i => i as IPendingButton).ToList();
                    // Starts from the current list. Each successful group replaces only its own
                    // call types, and a group that got a non-success status keeps its old entries
                    // with a warning.
                    IEnumerable<IInvitationConnection> newInvitations = Invitations;

                    if (strategyStandard != null)
                    {
                        // Reading Result does not block here, because every started task has
                        // completed successfully by this point.
                        if (strategyStandard.Result.IsSuccessStatusCode)
                        {
                            var standardToReplaceRingdownWithStandard = DtoToModels(strategyStandard.Result.Data, existingButtons, pendingButtons);
                            // Removes both ShoutDown and RingDown, since the standard endpoint
                            // returns both kinds. Example: current [ShoutDown A, Intercom B] and
                            // fetched [RingDown C] give [Intercom B, RingDown C].
                            newInvitations = newInvitations
                                .Where(x => x.CallType != CallType.ShoutDown && x.CallType != CallType.RingDown)
                                .Concat(standardToReplaceRingdownWithStandard);
                        }
                        else
                        {
                            _logService.Warn(
                                $"Failed to retrieve new Shoutdown and Ringdown invitations. Received: {strategyStandard.Result.Status} - {strategyStandard.Result.StatusMsg}");
                        }
                    }

                    if (strategyIntercom != null)
                    {
                        if (strategyIntercom.Result.IsSuccessStatusCode)
                        {
                            var intercomToReplaceIntercom = DtoToModels(strategyIntercom.Result.Data, existingButtons, pendingButtons);
                            // Only Intercom entries are swapped out; entries of the other call
                            // types from earlier steps in the chain are kept.
                            newInvitations = newInvitations
                                .Where(x => x.CallType != CallType.Intercom)
                                .Concat(intercomToReplaceIntercom);
                        }
                        else
                        {
                            _logService.Warn(
                                $"Failed to retrieve new Intercom invitations. Received: {strategyIntercom.Result.Status} - {strategyIntercom.Result.StatusMsg}");
                        }
                    }

                    if (strategyHoot != null)
                    {
                        if (strategyHoot.Result.IsSuccessStatusCode)
                        {
                            var standardToReplaceHoot = DtoToModels(strategyHoot.Result.Data, existingButtons, pendingButtons);
                            // Hoot results are matched against CallType.NonMulticastHoot when
                            // removing old entries.
                            newInvitations = newInvitations
                                .Where(x => x.CallType != CallType.NonMulticastHoot)
                                .Concat(standardToReplaceHoot);
                        }
                        else
                        {
                            _logService.Warn(
                                $"Failed to retrieve new Hoot invitations. Received: {strategyHoot.Result.Status} - {strategyHoot.Result.StatusMsg}");
                        }
                    }

                    if (strategyTvAudio != null)
                    {
                        if (strategyTvAudio.Result.IsSuccessStatusCode)
                        {
                            // Only the first element of the TV audio response data is converted
                            // into invitations.
                            var standardToReplaceTvAudio = TvAudioDtoToModels(strategyTvAudio.Result.Data.FirstOrDefault(), existingButtons, pendingButtons);
                            newInvitations = newInvitations
                                .Where(x => x.CallType != CallType.TvAudio)
                                .Concat(standardToReplaceTvAudio);
                        }
                        else
                        {
                            _logService.Warn($"Failed to retrieve new TVAudio invitations. Received: {strategyTvAudio.Result.Status} - {strategyTvAudio.Result.StatusMsg}");
                        }
                    }

                    // Sorts newest first by CreatedOn, after every group has been merged.
                    newInvitations = newInvitations.OrderByDescending(x => x.CreatedOn);

                    // When the product type cannot create external shout or ring connections, a
                    // ShoutDown or RingDown invitation is kept only if its FeFirmId equals the
                    // user's firm id. Every other call type passes through.
                    if (!_traderProductTypeService.CurrentProductType.AllowCreateExternalShoutRingConnection)
                    {
                        var userFirmId = _userInfoCacheService.Value.LoginInfo.FirmId;
                        newInvitations = newInvitations.Where(i => ((i.CallType != CallType.RingDown) && (i.CallType != CallType.ShoutDown)) || i.FeFirmId == userFirmId);
                    }

                    // The whole chain is lazy, and it runs only here. That includes the
                    // DtoToModels iterators with their logging and their missing-status
                    // notification. Replacing the collection instead of changing it in place lets
                    // SetProperty notify bindings.
                    Invitations = new ObservableCollection<IInvitationConnection>(
                        newInvitations
                    );
                    InvitationsChanged?.Invoke(this, Invitations);
                    // Requests button information one invitation at a time. It checks ct, not the
                    // linked source (already disposed), before each request. Each request is sent
                    // without a cancellation source.
                    foreach (var invite in Invitations)
                    {
                        if (ct.IsCancellationRequested) { return false; }

                        var response = await GetButtonInformationAsync(invite.C9RefNum);

                        // Failed or empty responses are skipped without a message; only responses
                        // with data raise InvitationButtonsChanged.
                        if (response.IsSuccessStatusCode && response.Data != null)
                        {
                            InvitationButtonsChanged?.Invoke(this, new ButtonsChangedArgs(invite.C9RefNum, new ObservableCollection<IBtnInfo>(response.Data)));
                        }
                    }

                    return true;
            }
        }

        public ObservableCollection<IInvitationConnection> Invitations
        {
            get => _invitations;
            // SetProperty raises PropertyChanged only when the new reference differs from the
            // current one.
            private set => SetProperty(ref _invitations, value);
        }

        /// <summary>
        /// Posts the connection and acts on the approval status of the first returned result.
        /// Pending adds a pending button to outgoingInvitation.Page. Approved creates the user
        /// button at once through SetupButton, with addToLayout true and isP2P false. Other states,
        /// including null, do nothing further. A non-success response or an empty result publishes
        /// the generic error notification.
        /// </summary>
        public async Task CreateInvite(OutgoingInvitation outgoingInvitation)
        {
            var response = await CreateConnection(outgoingInvitation);

            if (response.IsSuccessStatusCode)
            {
                var result = response.Data?.FirstOrDefault();
                if (result != null)
                {
                    switch (result.ApprovalStatus.ToConnectionStateEnum())
                    {
                        case DrameNix.Common.DialPadState.ConnectionState.Pending:
                            var mappedButton = result.MapForPendingButton(outgoingInvitation.FromLabel);
                            // The pending button is wrapped in an InvitationConnection marked
                            // Pending. While it stays in the pagination service's pending list,
                            // DtoToModels skips any fetched invitation with the same ref.
                            _paginationService.AddPendingButtonToPage(new InvitationConnection(mappedButton, null) { State = DrameNix.Common.DialPadState.ConnectionState.Pending }, outgoingInvitation.Page);
                            break;
                        case DrameNix.Common.DialPadState.ConnectionState.Approved:
                            await SetupButton(outgoingInvitation.UserInfo, outgoingInvitation.FromLabel, outgoingInvitation.FromGroupId,
                                outgoingInvitation.FromGroupName, result.VcId, outgoingInvitation.VcType,
                                result.NearEnd.VcInstId, result.C9RefNum, outgoingInvitation.ToFirmId, outgoingInvitation.Page, true, false);
                            break;
                        case null:
                            break;
                    }

                    return;
                }
            }

            _notificationService.Publish("There was an error creating this button.", NotificationLevel.Error);
        }

        /// <summary>
        /// Checks both labels with TryToMatchLegalRestChars before any request. On failure it
        /// publishes a message naming the disallowed characters and returns an empty StatusResponse
        /// without calling the server.
        /// </summary>
        private async Task<StatusResponse<NewConnectionResult>> CreateConnection(OutgoingInvitation outgoingInvitation)
        {
            if (!outgoingInvitation.FromLabel.TryToMatchLegalRestChars())
            {
                _notificationService.Publish("Invalid characters in your firm button label. The following chars are not allowed: %&*:<>+#/?\\", NotificationLevel.Error);
                return new StatusResponse<NewConnectionResult>();
            }

            if (!outgoingInvitation.ToLabel.TryToMatchLegalRestChars())
            {
                _notificationService.Publish("Invalid characters in counterparty button label. The following chars are not allowed: %&*:<>+#/?\\", NotificationLevel.Error);
                return new StatusResponse<NewConnectionResult>();
            }

            var queryStringDict = new Dictionary<string, string>
            {
                {"cmd", "connection" },
                {"action", "connection" },
                {"fromGroupId", outgoingInvitation.FromGroupId.ToString() },
                {"fromButtonLabel", outgoingInvitation.FromLabel },
                {"toGroupId", outgoingInvitation.ToGroupId.ToString() },
                {"toButtonLabel", outgoingInvitation.ToLabel },
                {"vcType", outgoingInvitation.VcType }
            };

            return await _restCallService.PostAsync<NewConnectionResult>(
                queryStringDict,
                "Error on Deserializing result from Create Connection rest call", true);
        }

        /// <summary>
        /// Lazily maps fetched connections to invitations. An invitation is yielded only when its
        /// connection has an approval status, and its ref matches no existing button (exact) and no
        /// pending button (case-insensitive). It must also not be Denied, and if it carries
        /// intercom data, that data must not be marked ignored. Each connection without a status is
        /// logged, and one notification follows after enumeration ends.
        /// </summary>
        private IEnumerable<IInvitationConnection> DtoToModels(IEnumerable<FirmConnectionsWithGroups> connections, List<string> existingButtons, List<IPendingButton> pendingButtons)
        {
            bool noStatus = false;
            foreach (var connection in connections)
            {
                InvitationConnection invitation;
                // Intercom DTOs also carry lists of users and groups, which are joined into
                // comma-separated names. The second-to-last argument is true when InvitationStatus
                // is null or equals "rejected", ignoring case.
                if (connection is IntercomConnectionDto intercomConnection)
                {
                    var intercomData = new IntercomInvitationData(
                        intercomConnection.PeerToPeer,
                        string.Join(",", intercomConnection.IntercomConnectionUsers.Select(x => $"{x.FirstName} {x.LastName}")),
                        string.Join(",", intercomConnection.IntercomConnectionGroups.Select(x => x.GroupName)),
                        intercomConnection.PeerToPeer
                            ? IntercomInvitationData._p2pString
                            : IntercomInvitationData._p2GroupString,
                        intercomConnection.ButtonLabel.Contains(IntercomInvitationData.SipIntercomLabel),
                        intercomConnection.InvitationStatus == null ||
                        intercomConnection.InvitationStatus.Equals("rejected",
                            StringComparison.InvariantCultureIgnoreCase), intercomConnection.FirmName);
                    invitation = new InvitationConnection(connection.Map(), intercomData);
                }
                else
                {
                    invitation = new InvitationConnection(connection.Map(), null);
                }

                // A null state means the approval status could not be mapped. Such connections are
                // never yielded, only reported.
                var getConnectionState = connection.ApprovalStatus.ToConnectionStateEnum();
                if (getConnectionState == null)
                {
                    _logService.Error("Connections without approval status found: " + connection.C9RefNum);
                    noStatus = true;
                }
                else if (!existingButtons.Contains(connection.C9RefNum) &&
                    !pendingButtons.Any(b => string.Equals(b.C9RefNum, connection.C9RefNum, StringComparison.InvariantCultureIgnoreCase)) &&
                    getConnectionState != DrameNix.Common.DialPadState.ConnectionState.Denied &&
                    !(invitation.IntercomInvitationData?.IsIgnored ?? false))
                {
                    invitation.State = getConnectionState.Value;
                    yield return invitation;
                }
            }

            if (noStatus)
            {
                _notificationService.Publish("Some connections are missing approval status. They will not appear in Trader.", NotificationLevel.Error);
            }
        }

        /// <summary>
        /// Filters like DtoToModels but has no missing-status path. The state comes from
        /// ApprovalState.ToConnectionState and is set before filtering, so Denied connections and
        /// refs already present are skipped.
        /// </summary>
        private IEnumerable<IInvitationConnection> TvAudioDtoToModels(NonMulticastTVAudioConnections tvAudioConnections, List<string> existingButtons,
                                                                                List<IPendingButton> pendingButtons)
        {
            foreach (var connection in tvAudioConnections.NonMulticastTVAudioConnection)
            {
                var invitation = new InvitationConnection(connection.Map(), null);
                invitation.State = connection.ApprovalState.ToConnectionState();

                if (!existingButtons.Contains(connection.C9RefNum) &&
                    !pendingButtons.Any(b => string.Equals(b.C9RefNum, connection.C9RefNum, StringComparison.InvariantCultureIgnoreCase)) &&
                    invitation.State != DrameNix.Common.DialPadState.ConnectionState.Denied)
                {
                    yield return invitation;
                }
            }
        }

        /// <summary>
        /// Cancels every refresh that shares the current source, then clears the field so the next
        /// InvitationInvoke creates a new source. Calling it when no source exists does nothing.
        /// </summary>
        public void Stop()
        {
            _tokenSource?.Cancel();
            _tokenSource?.Dispose();
            _tokenSource = null;
        }

        /// <summary>
        /// Lists new shout and ring connections for the current user within the NewConnectionPeriod
        /// preference. The Hoot, TV audio and intercom fetchers below send the same period under
        /// different parameter names.
        /// </summary>
        private async Task<StatusResponse<FirmConnectionsWithGroups>> GetStandardNewConnection(CancellationTokenSource cancellationTokenSource)
        {
            var queryStringDict = new Dictionary<string, string>
            {
                { "cmd", "newConnection" },
                { "action", "connection" },
                { "command", "list" },
                { "username", _userInfoCacheService.Value.UserName },
                { "numHours", _userPreferenceCacheService.General.NewConnectionPeriod.ToString() }
            };

            return await _restCallService.GetAsync<FirmConnectionsWithGroups>(
                queryStringDict,
                $"Failed to get new connections. username={_userInfoCacheService.Value.UserName} numHours={_userPreferenceCacheService.General.NewConnectionPeriod}",
                cancellationTokenSource: cancellationTokenSource);
        }

        /// <summary>
        /// Returns FirmConnectionsWithGroups, the same type as the standard fetch, so
        /// InvitationInvoke converts the results with the same DtoToModels path.
        /// </summary>
        private async Task<StatusResponse<FirmConnectionsWithGroups>> GetHootNewConnection(CancellationTokenSource cancellationTokenSource)
        {
            var queryStringDict = new Dictionary<string, string>
            {
                { "cmd", "newNonMulticastHootConnections" },
                { "hours", _userPreferenceCacheService.General.NewConnectionPeriod.ToString() }
            };

            return await _restCallService.GetAsync<FirmConnectionsWithGroups>(
                queryStringDict,
                $"Failed to get new Hoot connections. username={_userInfoCacheService.Value.UserName} numHours={_userPreferenceCacheService.General.NewConnectionPeriod}",
                cancellationTokenSource: cancellationTokenSource);
        }

        /// <summary>
        /// Goes through the protobuf service instead of the REST service. The response data is a
        /// list of NonMulticastTVAudioConnections.
        /// </summary>
        private async Task<StatusResponse<NonMulticastTVAudioConnections>> GetTVAudioNewConnection(CancellationTokenSource cancellationTokenSource)
        {
            var queryStringDict = new Dictionary<string, string>
            {
                { "cmd", "newnonmulticasttvaudio" },
                { "hours", _userPreferenceCacheService.General.NewConnectionPeriod.ToString() }
            };

            return await _protobufService.GetAsync<NonMulticastTVAudioConnections>(
                queryStringDict,
                $"Failed to get new TV Audio connections. username={_userInfoCacheService.Value.UserName} numHours={_userPreferenceCacheService.General.NewConnectionPeriod}",
                cancellationTokenSource: cancellationTokenSource);
        }

        /// <summary>
        /// Returns IntercomConnectionDto items, which DtoToModels recognises in order to build
        /// IntercomInvitationData.
        /// </summary>
        private async Task<StatusResponse<IntercomConnectionDto>> GetIntercomNewConnection(CancellationTokenSource cancellationTokenSource)
        {
            var queryStringDict = new Dictionary<string, string>
            {
                { "cmd", "newicmconnections" },
                { "numberOfHours", _userPreferenceCacheService.General.NewConnectionPeriod.ToString() }
            };

            return await _restCallService.GetAsync<IntercomConnectionDto>(
                queryStringDict,
                $"Failed to get new icm connections. username={_userInfoCacheService.Value.UserName} numHours={_userPreferenceCacheService.General.NewConnectionPeriod}",
                cancellationTokenSource: cancellationTokenSource);
        }

        /// <summary>
        /// Creates the server-side user button for an approved connection, adds it to
        /// userInfo.ButtonArr and publishes ButtonCreated. It returns null without any request when
        /// userInfo already holds a button with this c9RefNum, so a repeated call for the same ref
        /// does nothing. It also returns null, after a notification, when creation fails.
        /// </summary>
        public async Task<ButtonArr> SetupButton(
            UserInfo userInfo, string label, int groupId, string groupName, int vcId, string vcType, int vcInstId,
            string c9RefNum, int toFirmId, IPage page, bool addToLayout, bool isP2P,
            bool globalMuteExcluded = false)
        {
            if (userInfo.ButtonArr.Any(b => b.C9RefNum == c9RefNum)) { return null; }

            var response = await CreateUserButton(Convert.ToInt32(vcInstId), label, vcType, isP2P);
            if (!response.IsSuccessStatusCode)
            {
                // Status 423 and status 404 each get a specific message; any other failure gets
                // the generic one.
                switch (response.Status)
                {
                    case 423:
                        _notificationService.Publish($"Unable to create button {label}. The maximum number of subscribers on this connection has been exceeded", NotificationLevel.Error);
                        break;
                    case 404:
                        _notificationService.Publish($"Unable to create button {label}. Connection has not been approved.", NotificationLevel.Error);
                        break;
                    default:
                        _notificationService.Publish("There was an error creating this button.", NotificationLevel.Error);
                        break;
                }
                return null;
            }

            // The create response may not contain the new button. In that case its details are
            // rebuilt from a button-info query, using the entry whose Username matches the current
            // user.
            var newButton = response.Data?.FirstOrDefault(b => b.C9RefNum == c9RefNum);

            if (newButton == null)
            {
                var userBtn = await GetButtonInformationAsync(c9RefNum);
                var button = userBtn?.Data?.FirstOrDefault(d => d.Username == _userInfoCacheService.Value.UserName);

                if (button == null)
                {
                    _notificationService.Publish("There was an error creating this button.", NotificationLevel.Error);
                    return null;
                }

                // A rebuilt button gets fixed defaults: auto-answer on, float allowed, ringtone
                // volume 50, and recording set from the VoiceRecording preference. LastUpdated is
                // the current local time formatted in the current culture.
                newButton = new ButtonArr
                {
                    VcType = vcType,
                    VcId = vcId,
                    VcInstId = vcInstId,
                    Id = button.Id,
                    ButtonLabel = button.ButtonLabel,
                    C9RefNum = c9RefNum,
                    GroupId = groupId,
                    GroupName = groupName,
                    UserId = userInfo.LoginInfo.UserId,
                    CounterPartyFirmId = toFirmId,
                    LastUpdated = DateTime.Now.ToString(CultureInfo.CurrentCulture),
                    AutoAnswer = true,
                    PeerToPeer = button.PeerToPeer,
                    AllowFloat = true,
                    RingToneVolume = 50f,
                    GlobalMuteExcluded = globalMuteExcluded,
                    ReceiveCallState = button.ReceiveCallState,
                    RecordingOption = _userPreferenceCacheService.General.VoiceRecording ? RecordingOption.RecordingOn : RecordingOption.RecordingOff
                };

                // Refs that start with "hoot" or "tv", ignoring case, get Sfu 1 and an empty
                // talker list; both branches set the same values.
                if (c9RefNum.StartsWith("hoot", StringComparison.InvariantCultureIgnoreCase))
                {
                    newButton.Sfu = 1;
                    newButton.Talkers = new List<MineTra.Contracts.Gateway.Models.Talker>();
                }
                else if (c9RefNum.StartsWith("tv", StringComparison.InvariantCultureIgnoreCase))
                {
                    newButton.Sfu = 1;
                    newButton.Talkers = new List<MineTra.Contracts.Gateway.Models.Talker>();
                }
            }
            else if (newButton.IsNonMultiCastHootButton())
            {
                // A returned non-multicast hoot button copies its hoot talkers. IsTalker is set
                // when the logged-in user's id, compared as a string, appears among them.
                newButton.Talkers = newButton.Hoot.Talkers;
                newButton.IsTalker = newButton.Hoot.Talkers.Any(t => t.UserId == userInfo.LoginInfo.UserId.ToString());
            }

            // RingDown, Hoot and NonMulticastHoot buttons are non-latching. Every other type
            // latches, including a ref whose call type cannot be determined.
            var callType = DrameNix.Common.CallButtonTypes.GetCallType(newButton.C9RefNum);

            if (callType.HasValue && (callType == CallType.RingDown || callType is CallType.Hoot or CallType.NonMulticastHoot))
            {
                newButton.IsLatching = false;
            }
            else
            {
                newButton.IsLatching = true;
            }

            // The button is added to the cached user info before ButtonCreated is published, so a
            // later SetupButton for the same ref stops at the first check.
            userInfo.ButtonArr.Add(newButton);


            var createdButton = new CreatedButton
            {
                Button = newButton,
                Page = page,
                AddToLayout = addToLayout,
            };
            _eventAggregator.GetEvent<ButtonCreated>().Publish(createdButton);

            return newButton;
        }

        private async Task<StatusResponse<ButtonArr>> CreateUserButton(int vcInstId, string buttonLabel, string vcType, bool isP2P)
        {
            // The intercom notification preferences fall back to AutoAnswer for peer-to-peer and
            // AutoAnswerBroadcast for group when they are null or empty.
            var autoAnswerState = string.IsNullOrEmpty(_userPreferenceCacheService.General.P2PIntercomCallNotification) ? ReceiveCallState.AutoAnswer.ToString() : _userPreferenceCacheService.General.P2PIntercomCallNotification;

            var broadcastIntercomState = string.IsNullOrEmpty(_userPreferenceCacheService.General.P2GIntercomCallNotification) ? ReceiveCallState.AutoAnswerBroadcast.ToString() : _userPreferenceCacheService.General.P2GIntercomCallNotification;

            const string intercomVcType = "iCM";
            // Only vcType "iCM" uses an intercom preference; every other type sends Undefined.
            // Example: "iCM" with isP2P false and an empty group preference sends
            // "AutoAnswerBroadcast".
            var receiveCallState = ((vcType == intercomVcType) ? ((isP2P) ? autoAnswerState : broadcastIntercomState) : ReceiveCallState.Undefined.ToString());

            var queryStringDict = new Dictionary<string, string>
            {
                {"cmd", "button" },
                {"action", "user" },
                {"buttonLabel", buttonLabel },
                {"vcInstId", vcInstId.ToString() },
                {"float", "true" },
                {"receiveCallState", receiveCallState }
            };

            return await _restCallService.PostAsync<ButtonArr>(
                queryStringDict,
                "Error on Deserializing result from Community query rest call", true);
        }

        /// <summary>
        /// Passes no error message, and passes a cancellation source only when the caller supplies
        /// one. InvitationInvoke and SetupButton both call it without one.
        /// </summary>
        public async Task<StatusResponse<BtnInfo>> GetButtonInformationAsync(string c9RefNum, CancellationTokenSource tokenSource = null)
        {
            var queryStringDict = new Dictionary<string, string> { { "cmd", "button" }, { "c9RefNum", c9RefNum } };

            return await _restCallService.GetAsync<BtnInfo>(queryStringDict, null, cancellationTokenSource: tokenSource);
        }

        public async Task<StatusResponse<Group>> GetGroupAsync(int groupId, bool retry = false)
        {
            const int retries = 10;

            // Backoff of 100·2^attempt milliseconds that ignores the incoming timespan and the
            // response. For example, attempt 3 waits 800 ms.
            TimeSpan delayResolver(TimeSpan timeSpan, int attempt, HttpResponseMessage response)
            {
                return TimeSpan.FromMilliseconds(100 * Math.Pow(2, attempt));
            }

            var queryStringDict = new Dictionary<string, string>
            {
                { "cmd", "groupInfo" },
                { "groupId", groupId.ToString() }
            };

            // Passes retry, the limit of 10 and the backoff resolver through to the REST service.
            return await _restCallService.GetAsync<Group>(queryStringDict, $"Error getting groupId={groupId}", null,
                retry, true, retries, delayResolver);
        }

        public async Task<StatusResponse> GetVcIdAsync(string c9RefNum)
        {
            var queryStringDict = new Dictionary<string, string>
            {
                {"cmd", "vc" },
                {"c9RefNum", c9RefNum }
            };

            // Sends a PUT with cmd=vc for the ref and returns the raw status response; no vc id is
            // parsed from it here.
            return await _restCallService.PutAsync(queryStringDict,
                $"failed to get vc id", true);
        }

        /// <summary>
        /// Removes the first invitation whose connection has this VcInstId from the current
        /// collection in place, which raises its CollectionChanged, and then raises
        /// InvitationRemoved. An unknown id does nothing.
        /// </summary>
        public void RemoveInvite(int vcInstId)
        {
            var invitation = Invitations.FirstOrDefault(invite => invite.Connection.VcInstId == vcInstId);
            if (invitation != null)
            {
                Invitations.Remove(invitation);
                InvitationRemoved?.Invoke(this, invitation);
            }
        }

        /// <summary>
        /// Only posts the rejection to the server; the local Invitations collection is left
        /// unchanged by this call.
        /// </summary>
        public async Task<StatusResponse> IgnoreConnection(string vcInstId)
        {
            var queryStringDict = new Dictionary<string, string> { { "cmd", "rejectInvitation" }, { "action", "connection" }, { "vcInstId", vcInstId } };
            return await _restCallService.PostAsync(queryStringDict,
                $"Error when rejecting invitation {vcInstId}", true);
        }
    }
}
