/*
 * Backs the dynamic group intercom dial pad in the call well. It holds the picked users, the
 * search results, the recents and the view model of a running call, and exposes the commands bound
 * to them. OnOpen resets everything through OnClose, then loads users and recents and assigns
 * their statuses, while SetDialPadState chooses the mode and, when viewing a call, which call.
 * Search fills FilteredList, and EnrichSearchResults then adds statuses and sorts it. Starting a
 * call closes the dial pad and hands the picked users and the previously open position to the user
 * service.
 */
using DrameNix.Common;
using DrameNix.Common.CallWell;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.DynamicIntercom;
using DrameNix.Common.Events;
using DrameNix.Common.FunctionKeys;
using DrameNix.Common.Services;
using DrameNix.Contracts;
using QuabeVia.Components.DialBoard.Button;
using QuabeVia.Search;
using Prism.Commands;
using Prism.Ioc;
using Prism.Logging;
using Prism.Mvvm;
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using MineTra.Contracts;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using QuabeVia.Components.DialBoard;
using C9Logging.Contracts;
using C9CallTypes.Intercom.Contracts.Services;
using IDynamicIntercomService = QuabeVia.Components.DialBoard.Button.IDynamicIntercomService;
using C9CallTypes.Intercom.Contracts.Services.UserService;

namespace QuabeVia.Components.CallWell
{
    public class CallWellDynamicGroupIntercomDialPadItem : BindableBase, ICallWellDynamicGroupIntercomDialPadItem
    {
        private readonly ILogService _logService;
        private readonly IDynamicIntercomService _dynamicIntercomService;
        private readonly IShellVisibilityService _shellVisibilityService;
        private readonly ITaskFactory _taskFactory;
        private readonly IFunctionKeyService _functionKeyService;
        private readonly IDispatcherProvider _dispatcherProvider;
        private readonly ISearchHelper _searchHelper;
        private readonly IContainerProvider _containerProvider;
        private readonly IDynamicIntercomRecentsService _dynamicIntercomRecentsService;
        /// <summary>
        /// Resolved from the container only on first use, which is when a removal from a running
        /// call needs confirming.
        /// </summary>
        private readonly Lazy<IDialogService> _dialogService;

        /// <summary>
        /// Changed only by SetDialPadState; it is NotActive whenever no audio position is open.
        /// </summary>
        private DynamicGroupIntercomDialPadMode _dialPadState;

        private ObservableCollection<IDynamicIntercomUser> _usersToCall;
        private ObservableCollection<IDynamicIntercomUser> _filteredList;
        private ObservableCollection<DynamicIntercomRecent> _recents;

        /// <summary>
        /// Set only in ViewCall mode from the active connection and cleared by OnClose. The
        /// commands that act on a running call read its Members and C9RefNum.
        /// </summary>
        private DynamicGroupIntercomViewModel _button;

        /// <summary>
        /// Its value carries no meaning. OnOpen flips it after recents statuses are assigned, so
        /// the change notification tells bindings to re-read those statuses.
        /// </summary>
        private bool _recentsStatusEvaluation;

        /// <summary>
        /// This cap applies to both the pick list and the members of a running call. With the local
        /// user, 49 picked users make the 50-party call; StartGroupCall refuses only more.
        /// </summary>
        private const int MaxParticipants = 49;

        public IUserInfoCacheService UserInfoCacheService { get; set; }
        public IDynamicIntercomUserService DynamicIntercomUserService { get; set; }

        public ObservableCollection<IDynamicIntercomUser> UsersToCall
        {
            get => _usersToCall;
            private set => SetProperty(ref _usersToCall, value);
        }

        public ObservableCollection<DynamicIntercomRecent> Recents
        {
            get => _recents;
            private set => SetProperty(ref _recents, value);
        }

        public DynamicGroupIntercomViewModel Button
        {
            get => _button;
            private set => SetProperty(ref _button, value);
        }

        public bool RecentsStatusEvaluation
        {
            get => _recentsStatusEvaluation;
            set => SetProperty(ref _recentsStatusEvaluation, value);
        }


        public CallWellDynamicGroupIntercomDialPadItem(ILogService logService,
            ITraderDialPadService traderDialPadService,
            IDynamicIntercomUserService dynamicIntercomUserService,
            IDynamicIntercomService dynamicIntercomService,
            ISearchHelper searchHelper,
            IContainerProvider containerProvider,
            IDynamicIntercomRecentsService dynamicIntercomRecentsService,
            IUserInfoCacheService userInfoCacheService,
            IDispatcherProvider dispatcherProvider,
            IShellVisibilityService shellVisibilityService,
            ITaskFactory taskFactory,
            IFunctionKeyService functionKeyService)
        {
            _logService = logService;
            DynamicIntercomUserService = dynamicIntercomUserService;
            _dynamicIntercomService = dynamicIntercomService;
            _dispatcherProvider = dispatcherProvider;
            _shellVisibilityService = shellVisibilityService;
            _taskFactory = taskFactory;
            _functionKeyService = functionKeyService;
            _searchHelper = searchHelper;
            TraderDialPadService = traderDialPadService;
            _containerProvider = containerProvider;
            _dynamicIntercomRecentsService = dynamicIntercomRecentsService;
            UserInfoCacheService = userInfoCacheService;
            _dialogService = new Lazy<IDialogService>(() => _containerProvider.Resolve<IDialogService>());

            SearchCommand = new DelegateCommand<string>(Search);
            SelectItemCommand = new DelegateCommand<IDynamicIntercomUser>(o =>
            {
            }, CanSelectUserToCall);
            // Awaits the enrichment, which completes the caller's completion source at its end.
            // The parameter carries that source untyped, so it is cast here.
            EvaluateUsersCommand = new DelegateCommand<ChippedSearchEvaluationParameter>(async parameter =>
            {
                await EnrichSearchResults(parameter.SearchText, (TaskCompletionSource<object>)parameter.Tcs, parameter.Cts);
            });
            AddUsersForCallCommand = new DelegateCommand<IList<IDynamicIntercomUser>>(AddUsersToCall);
            RemoveItemCommand = new DelegateCommand<IDynamicIntercomUser>(user => UsersToCall.Remove(user));
            // Asks for confirmation first. The user is then removed on the service by the call's
            // reference number, then from the local Members list, and the removal is logged with
            // the local login name.
            RemoveUserFromOngoingCallCommand = new DelegateCommand<DynamicGroupCallMember>(user =>
            {
                if(_dialogService.Value.ShowDialog("Remove User", "Do you wish to remove the user from the call", DialogType.OkOrCancel) == true)
                {
                    if (user != null)
                    {
                        _dynamicIntercomService.RemoveUserFromDynamicGroupIntercomCall(user, Button.C9RefNum);
                        Button.Members.Remove(user);
                        _logService.Kpi("User " + user.FullName + " removed by " + UserInfoCacheService.Value.LoginInfo.FirstName + " " + UserInfoCacheService.Value.LoginInfo.LastName);
                    }
                }
            });

            // Redials a recents entry. An empty list is ignored, and the first user's SIP flag
            // alone picks the log text.
            GroupCallCommand = new DelegateCommand<IList<IDynamicIntercomUser>>(users =>
            {
                if (!users.Any())
                {
                    return;
                }

                // Read before Close so the call is placed on the position that was open when the
                // command ran.
                var currentOpenPosition = TraderDialPadService.OpenPosition;
                TraderDialPadService.Close();

                DynamicIntercomUserService.OnGroupDynamicIntercomCall(users, InvokeSource.Keypad, "", currentOpenPosition);

                var logMsg = users.First().IsSipDynamicUser ? "Turret call Initiated from Recents" : "Call Initiated from Recents";
                _logService.Kpi(logMsg);
            });

            AddIntercomButtonCommand = new DelegateCommand(() =>
            {
                _logService.Kpi("User clicked Add Button via ICM call well");
                DynamicIntercomUserService.CreateIntercomButton(UsersToCall, true);
            });

            // The parameter arrives as text. bool.TryParse accepts "True" or "false" in any case,
            // so "True" logs the Start Intercom button and "False" logs Enter; any other text
            // starts nothing.
            StartCallCommand = new DelegateCommand<string>(fromStartButtonString =>
            {
                var parsed = bool.TryParse(fromStartButtonString, out bool fromCallButton);
                if (parsed)
                {
                    StartGroupCall(fromCallButton);
                }
            });

            // Adds to the running call held in Button; whether it can execute is decided by
            // CanSelectUserToAddToCall.
            AddUserToOngoingCallCommand = new DelegateCommand<IDynamicIntercomUser>(user => Button.AddUserToCall(user), CanSelectUserToAddToCall);

            // Created empty here so that the can-execute checks and AddUsersToCall can read the
            // lists before the first OnOpen.
            UsersToCall = new ObservableCollection<IDynamicIntercomUser>();
            Recents = new ObservableCollection<DynamicIntercomRecent>();
        }

        public ObservableCollection<IDynamicIntercomUser> FilteredList
        {
            get => _filteredList;
            private set => SetProperty(ref _filteredList, value);
        }

        public DelegateCommand<string> SearchCommand { get; set; }

        public ICommand EvaluateUsersCommand { get; set; }
        public ICommand SelectItemCommand { get; set; }
        public ICommand AddUsersForCallCommand { get; }
        public ICommand StartCallCommand { get; set; }
        public ICommand AddUserToOngoingCallCommand { get; set; }
        public ICommand GroupCallCommand { get; }

        public ICommand AddIntercomButtonCommand { get; set; }

        public ITraderDialPadService TraderDialPadService { get; }

        public DynamicGroupIntercomDialPadMode DialPadState
        {
            get => _dialPadState;
            private set => SetProperty(ref _dialPadState, value);
        }

        public DelegateCommand<IDynamicIntercomUser> RemoveItemCommand { get; set; }
        public DelegateCommand<DynamicGroupCallMember> RemoveUserFromOngoingCallCommand { get; set; }

        /// <summary>
        /// Resets the dial pad by assigning new empty collections rather than clearing the old
        /// ones, so bound views are notified of the swap. It also drops the running call and turns
        /// F5 off; OnOpen turns F5 on again in CallWell mode.
        /// </summary>
        public void OnClose(bool fromC9Device)
        {
            UsersToCall = new ObservableCollection<IDynamicIntercomUser>();
            FilteredList = new ObservableCollection<IDynamicIntercomUser>();
            Recents = new ObservableCollection<DynamicIntercomRecent>();
            Button = null;
            _functionKeyService.UpdateFunctionKeyState(MappedFunctionKey.F5, FunctionState.Off);

            if (fromC9Device)
            {
                // BeginInvoke queues the trader launch on the UI dispatcher and returns without
                // waiting for it.
                _dispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
                {
                    _shellVisibilityService.LaunchTrader();
                }));
            }
        }

        /// <summary>
        /// The result must be a DynamicGroupIntercomDialPadActionResult, since the direct cast
        /// throws for any other type. Only CallWell mode loads recents, call history users and
        /// statuses; other modes just reset.
        /// </summary>
        public async Task OnOpen(IDialPadActionResult actionResult, IList<IConnection> allConnections)
        {
            var dgiActionResult = (DynamicGroupIntercomDialPadActionResult)actionResult;
            // Clears all prior state first, so reopening never shows users or recents from the
            // last session.
            OnClose(actionResult.FromC9Device);
            DynamicIntercomUserService.GetDynamicIntercomUsers();
            if (dgiActionResult.ActionMode == DynamicGroupIntercomDialPadMode.CallWell)
            {
                _functionKeyService.UpdateFunctionKeyState(MappedFunctionKey.F5, FunctionState.On);
                Recents = new ObservableCollection<DynamicIntercomRecent>(_dynamicIntercomRecentsService.GetRecents());

                // Load users from CallHistory data
                if (dgiActionResult.CallHistoryUsers != null && dgiActionResult.CallHistoryUsers.Any())
                {
                    // Usernames from call history become the picked list, replacing the empty list
                    // left by OnClose.
                    UsersToCall = new ObservableCollection<IDynamicIntercomUser>(DynamicIntercomUserService.GetUsersFromUsernames(dgiActionResult.CallHistoryUsers));
                    DynamicIntercomUserService.AssignUserStatuses(UsersToCall.ToList());
                }

                // Only non-SIP users in recents get statuses. The flip below waits for this, so
                // bindings re-read the statuses after they are set.
                await DynamicIntercomUserService.AssignUserStatuses(Recents.SelectMany(r => r.Users).Where(u => !u.IsSipDynamicUser).ToList());
                RecentsStatusEvaluation = !RecentsStatusEvaluation;
            }

            if (actionResult.FromC9Device)
            {
                _dispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
                {
                    _shellVisibilityService.LaunchTrader();
                }));
            }
        }

        /// <summary>
        /// Chooses the mode from the action result; results of other types leave the state
        /// unchanged.
        /// </summary>
        public void SetDialPadState(AudioDeviceTarget openPosition, IDialPadActionResult actionResult)
        {
            if (actionResult is DynamicGroupIntercomDialPadActionResult dgiActionResult)
            {
                // For example, a ViewCall request while the open position is None still yields
                // NotActive.
                DialPadState = openPosition == AudioDeviceTarget.None ? DynamicGroupIntercomDialPadMode.NotActive : dgiActionResult.ActionMode;

                if (DialPadState == DynamicGroupIntercomDialPadMode.ViewCall)
                {
                    // If the connection does not wrap a group intercom view model, Button keeps
                    // whatever value it had before.
                    if (dgiActionResult.ActiveConnection.Underlying is DynamicGroupIntercomViewModel buttonIntercomViewModel)
                    {
                        Button = buttonIntercomViewModel;
                    }
                }
            }
        }

        /// <summary>
        /// Null or empty text clears the results. Any other text is rewritten by the search
        /// helper's filter rules, then searched through the user service's ISearch side.
        /// </summary>
        private void Search(string searchText)
        {
            if (!string.IsNullOrEmpty(searchText))
            {
                string newFilter = _searchHelper.ApplyFilterRules(searchText);

                var users = ((ISearch)DynamicIntercomUserService).Search(newFilter) as IEnumerable<IDynamicIntercomUser>;
                FilteredList = new ObservableCollection<IDynamicIntercomUser>();
                FilteredList.AddRange(users);
            }
            else
            {
                FilteredList = new ObservableCollection<IDynamicIntercomUser>();
            }
        }

        /// <summary>
        /// Refuses a full list or a duplicate user name; otherwise the user's own IsSelectable
        /// decides. For example, with 48 picked a 49th new user can be selected, and with 49 picked
        /// none can.
        /// </summary>
        private bool CanSelectUserToCall(IDynamicIntercomUser user)
        {
            if (UsersToCall.Count >= MaxParticipants || UsersToCall.Any(u => u.UserName == user.UserName))
            {
                return false;
            }
            return user.IsSelectable;
        }

        /// <summary>
        /// Uses the same cap and name check against the running call's members, and also requires
        /// the user's version to be supported.
        /// </summary>
        private bool CanSelectUserToAddToCall(IDynamicIntercomUser user)
        {
            if (Button.Members.Count >= MaxParticipants || Button.Members.Any(u => u.UserName == user.UserName))
            {
                return false;
            }
            return DynamicIntercomUserService.IsUserOnSupportedVersion(user.UserVersion) && user.IsSelectable;
        }

        private void StartGroupCall(bool fromCallButton)
        {
            // With 0 or more than 49 picked users nothing happens. For example, 49 users start a
            // call and 50 do not.
            if (!UsersToCall.Any() || UsersToCall.Count > MaxParticipants)
            {
                return;
            }

            var currentOpenPosition = TraderDialPadService.OpenPosition;
            // This is the same collection as UsersToCall, not a copy.
            var formattedList = UsersToCall;
            TraderDialPadService.Close();

            var actionString = fromCallButton ? "Start Intercom button" : "pressing Enter";
            // The SIP message omits the user count, while the other message includes it.
            _logService.Kpi(formattedList.Any(x => x.IsSipDynamicUser)
                ? $"SIP Dynamic Intercom started from dialpad via {actionString}."
                : $"Dynamic Intercom started from dialpad via {actionString}. Number of users called: {formattedList.Count}");

            DynamicIntercomUserService.OnGroupDynamicIntercomCall(formattedList, InvokeSource.Keypad, "", currentOpenPosition);
        }

        /// <summary>
        /// Skips users whose name is already picked and users that are not selectable. For example,
        /// with "a" picked, passing "a" and "b" adds only "b", and a single log line is written
        /// only if something was added.
        /// </summary>
        private void AddUsersToCall(IEnumerable<IDynamicIntercomUser> users)
        {
            bool usersAdded = false;
            foreach (var user in users)
            {
                if (UsersToCall.All(u => u.UserName != user.UserName) && user.IsSelectable)
                {
                    UsersToCall.Add(user);
                    usersAdded = true;
                }
            }

            if (usersAdded)
            {
                _logService.Kpi("Users added to Call List from Recents");
            }
        }

        /// <summary>
        /// Works on a snapshot of FilteredList: it assigns statuses and, when no users are picked,
        /// fetches SIP users for the same text in parallel. It returns early only if cancellation
        /// was requested before starting.
        /// </summary>
        private async Task EnrichSearchResults(string searchText, TaskCompletionSource<object> completionSource = null, CancellationTokenSource cancellationTokenSource = null)
        {
            if (cancellationTokenSource?.IsCancellationRequested == true)
            {
                return;
            }

            // ToList copies the current results so the additions below do not touch the bound
            // collection.
            var users = FilteredList.ToList();
            var tasks = new List<Task>
            {
                DynamicIntercomUserService.AssignUserStatuses(users, cancellationTokenSource)
            };

            if (!UsersToCall.Any())
            {
                tasks.Add(DynamicIntercomUserService.GetSipUsers(searchText, cancellationTokenSource));
            }

            await _taskFactory.WhenAll(tasks.ToArray());

            // A null token source makes this comparison false, so SIP results are merged only when
            // a source was passed and not cancelled.
            if (cancellationTokenSource?.IsCancellationRequested == false)
            {
                // The task whose result is a user list is taken as the source of SIP users, and
                // those users are appended to the snapshot.
                if (tasks.FirstOrDefault(t => t is Task<IEnumerable<IDynamicIntercomUser>>) is Task<IEnumerable<IDynamicIntercomUser>> users1)
                {
                    users.AddRange(users1.Result.ToList());
                }
            }

            // The list is rebuilt and the caller is released even if cancellation arrived during
            // the wait.
            FilteredList = new ObservableCollection<IDynamicIntercomUser>(users.OrderBy(x => x.FullName));
            completionSource?.SetResult(null);
        }
    }
}
