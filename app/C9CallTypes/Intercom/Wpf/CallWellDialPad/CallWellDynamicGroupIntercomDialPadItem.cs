/*
 * Backs the call-well dial pad for dynamic group intercom in two modes: building a list of users
 * for a new call, and managing the members of an ongoing call held in Button. OnOpen first resets
 * all state through OnClose. In NewCall mode it then loads recents, seeds the call list from
 * call-history usernames and fetches user statuses. SetDialPadState picks the mode and, for an
 * ongoing call, takes the button from the active connection. Search fills FilteredList, which
 * EvaluateUsersCommand later enriches with statuses and, while the call list is empty, SIP users.
 * Placing a call reads the trader dial pad's open position before closing it and passes that
 * position as the call's device.
 */
using C9CallTypes.Intercom.Contracts.Services;
using C9CallTypes.Intercom.Contracts.Services.UserService;
using C9Logging.Contracts;
using MineTra.Contracts;
using DrameNix.Common;
using DrameNix.Common.CallWell;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.Events;
using DrameNix.Common.FunctionKeys;
using DrameNix.Common.Models;
using DrameNix.Common.Services;
using DynamicGroupIntercomViewModel = QuabeVia.Components.DialBoard.Button.DynamicGroupIntercomViewModel;
using QuabeVia.Search;
using Prism.Commands;
using Prism.Ioc;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace C9CallTypes.Intercom.Wpf.CallWellDialPad
{
    public class CallWellDynamicGroupIntercomDialPadItem : BindableBase, ICallWellDynamicGroupIntercomDialPadItem
    {
        /// <summary>
        /// Limit shared by the new-call list and the ongoing-call member list: with the local user,
        /// 49 listed users make the 50-party call, and StartGroupCall refuses only a longer list.
        /// </summary>
        private const int MaxParticipants = 49;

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
        /// Resolved from the container on first use, so the dialog service is only looked up when a
        /// removal confirmation is actually shown.
        /// </summary>
        private readonly Lazy<IDialogService> _dialogService;
        private DynamicGroupIntercomDialPadMode _dialPadState;
        private ObservableCollection<IDynamicIntercomUser> _usersToCall;
        private ObservableCollection<IDynamicIntercomUser> _filteredList;
        private ObservableCollection<DynamicIntercomRecent> _recents;
        private DynamicGroupIntercomViewModel _button;
        /// <summary>
        /// The value itself carries no meaning; OnOpen flips it so PropertyChanged fires after the
        /// statuses of the recents are assigned.
        /// </summary>
        private bool _recentsStatusEvaluation;

        public IUserInfoCacheService UserInfoCacheService { get; set; }
        public IDynamicIntercomUserService DynamicIntercomUserService { get; set; }

        public ObservableCollection<IDynamicIntercomUser> UsersToCall
        {
            get => _usersToCall;
            private set
            {
                SetProperty(ref _usersToCall, value, nameof(UsersToCall));
            }
        }

        public ObservableCollection<DynamicIntercomRecent> Recents
        {
            get => _recents;
            private set
            {
                SetProperty(ref _recents, value, nameof(Recents));
            }
        }

        public DynamicGroupIntercomViewModel Button
        {
            get => _button;
            private set
            {
                SetProperty(ref _button, value, nameof(Button));
            }
        }

        public bool RecentsStatusEvaluation
        {
            get => _recentsStatusEvaluation;
            set => SetProperty(ref _recentsStatusEvaluation, value, nameof(RecentsStatusEvaluation));
        }

        public CallWellDynamicGroupIntercomDialPadItem(
            ILogService logService,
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
            // Deferred so the container is not asked for the dialog service during construction.
            _dialogService = new Lazy<IDialogService>(() => _containerProvider.Resolve<IDialogService>());

            SearchCommand = new DelegateCommand<string>(Search);

            // The execute action is empty; the command exists for its CanExecute check,
            // CanSelectUserToCall.
            SelectItemCommand = new DelegateCommand<IDynamicIntercomUser>(o =>
            {
            }, CanSelectUserToCall);

            // Parameter.Tcs is cast to TaskCompletionSource<object>, so a source of any other type
            // throws InvalidCastException here.
            EvaluateUsersCommand = new DelegateCommand<ChippedSearchEvaluationParameter>(async parameter =>
            {
                await EnrichSearchResults(parameter.SearchText, (TaskCompletionSource<object>)parameter.Tcs, parameter.Cts);
            });

            AddUsersForCallCommand = new DelegateCommand<IList<IDynamicIntercomUser>>(AddUsersToCall);
            RemoveItemCommand = new DelegateCommand<IDynamicIntercomUser>(user => UsersToCall.Remove(user));
            // A cancelled or null dialog result (GetValueOrDefault gives false) or a null user
            // leaves the call unchanged. Otherwise the service is told first, using the call's
            // C9RefNum, then the member leaves the local list and the KPI log names the local user
            // from the login info.
            RemoveUserFromOngoingCallCommand = new DelegateCommand<DynamicGroupCallMember>(user => {
                bool? dialogResult = _dialogService.Value.ShowDialog(
                    "Remove User",
                    "Do you wish to remove the user from the call",
                    DialogType.OkCancel);

                if (dialogResult.GetValueOrDefault() && user != null)
                {
                    _dynamicIntercomService.RemoveUserFromDynamicGroupIntercomCall(user, Button.C9RefNum);
                    Button.Members.Remove(user);
                    _logService.Kpi($"User {user.FullName} removed by {UserInfoCacheService.Value.LoginInfo.FirstName} {UserInfoCacheService.Value.LoginInfo.LastName}");
                }
            });

            // Used for recents. An empty list returns before the dial pad is closed. Only the
            // first user's IsSipDynamicUser picks the log message, so a mixed list is logged by
            // its first entry.
            GroupCallCommand = new DelegateCommand<IList<IDynamicIntercomUser>>(users =>
            {
                if (!users.Any()) return;

                // Read before Close so the call is placed on the device the pad was open on.
                var openPosition = TraderDialPadService.OpenPosition;

                TraderDialPadService.Close();

                DynamicIntercomUserService.OnGroupDynamicIntercomCall(users,
                    InvokeSource.CallWellDialPad, device: openPosition);

                var logmessage = users.First().IsSipDynamicUser
                    ? "Turret call Initiated from Recents"
                    : "Call Initiated from Recents";

                _logService.Kpi(logmessage);
            });

            AddIntercomButtonCommand = new DelegateCommand(() =>
            {
                _logService.Kpi("User clicked Add Button via ICM call well");
                DynamicIntercomUserService.CreateIntercomButton(UsersToCall, true);
            });

            // The parameter arrives as text. bool.TryParse accepts "true" or "false" in any case;
            // any other text, null included, starts nothing.
            StartCallCommand = new DelegateCommand<string>((fromStartButtonString) =>
            {
                if (bool.TryParse(fromStartButtonString, out var fromStartButton))
                {
                    StartGroupCall(fromStartButton);
                }
            });

            // Enabled through CanSelectUserToAddToCall, which checks the current Button.Members.
            AddUserToOngoingCallCommand = new DelegateCommand<IDynamicIntercomUser>(user =>
            {
                Button.AddUserToCall(user);
            }, CanSelectUserToAddToCall);

            // Created here so the CanExecute checks and AddUsersToCall have a list to read before
            // the first OnOpen.
            UsersToCall = new ObservableCollection<IDynamicIntercomUser>();
            Recents = new ObservableCollection<DynamicIntercomRecent>();
        }

        public ObservableCollection<IDynamicIntercomUser> FilteredList
        {
            get => _filteredList;
            private set => SetProperty(ref _filteredList, value, nameof(FilteredList));
        }

        public ICommand EvaluateUsersCommand { get; set; }
        public DelegateCommand<string> SearchCommand { get; set; }
        public ICommand SelectItemCommand { get; set; }
        public ICommand AddUsersForCallCommand { get; }
        public ITraderDialPadService TraderDialPadService { get; }
        public ICommand StartCallCommand { get; set; }
        public ICommand AddUserToOngoingCallCommand { get; set; }
        public DynamicGroupIntercomDialPadMode DialPadState
        {
            get => _dialPadState;
            private set => SetProperty(ref _dialPadState, value, nameof(DialPadState));
        }
        public ICommand GroupCallCommand { get; }
        public ICommand AddIntercomButtonCommand { get; set; }
        public DelegateCommand<IDynamicIntercomUser> RemoveItemCommand { get; set; }
        public DelegateCommand<DynamicGroupCallMember> RemoveUserFromOngoingCallCommand { get; set; }


        /// <summary>
        /// Each collection is replaced with a new instance rather than cleared, so bindings get a
        /// property change. With fromC9Device set, LaunchTrader is queued on the dispatcher and
        /// runs later, not inline.
        /// </summary>
        public void OnClose(bool fromC9Device)
        {
            UsersToCall = new ObservableCollection<IDynamicIntercomUser>();
            FilteredList = new ObservableCollection<IDynamicIntercomUser>();
            Recents = new ObservableCollection<DynamicIntercomRecent>();
            Button = null;
            _functionKeyService.UpdateFunctionKeyState(MappedFunctionKey.DynamicIntercom, FunctionState.Off);

            if (fromC9Device)
            {
                _dispatcherProvider.Dispatcher.BeginInvoke((Action) (() => _shellVisibilityService.LaunchTrader()));
            }
        }

        /// <summary>
        /// The cast throws InvalidCastException for any other result type. With FromC9Device true,
        /// LaunchTrader is queued twice: once by OnClose and once at the end of this method.
        /// </summary>
        public async Task OnOpen(IDialPadActionResult actionResult, IList<IConnection> allConnections)
        {
            var dlgActionResult = (DynamicGroupIntercomDialPadActionResult)actionResult;

            OnClose(actionResult.FromC9Device);

            DynamicIntercomUserService.GetDynamicIntercomUsers();

            if (dlgActionResult.ActionMode == DynamicGroupIntercomDialPadMode.NewCall)
            {
                _functionKeyService.UpdateFunctionKeyState(MappedFunctionKey.DynamicIntercom, FunctionState.On);

                Recents = new ObservableCollection<DynamicIntercomRecent>(_dynamicIntercomRecentsService.GetRecents());

                // A null or empty history leaves UsersToCall as the empty list created by OnClose.
                if (dlgActionResult.CallHistoryUsers != null && dlgActionResult.CallHistoryUsers.Any())
                {
                    UsersToCall = new ObservableCollection<IDynamicIntercomUser>(
                        DynamicIntercomUserService.GetUsersFromUsernames(dlgActionResult.CallHistoryUsers));

                    // This task is not awaited, so OnOpen goes on while statuses for the seeded
                    // users are still being assigned.
                    DynamicIntercomUserService.AssignUserStatuses(UsersToCall.ToList());
                }

                // Only non-SIP users in the recents get statuses. This call is awaited so that the
                // flip below follows it.
                await DynamicIntercomUserService.AssignUserStatuses(Recents.SelectMany(r => r.Users).Where(u => !u.IsSipDynamicUser).ToList());

                RecentsStatusEvaluation = !RecentsStatusEvaluation;
            }

            if (actionResult.FromC9Device)
            {
                _dispatcherProvider.Dispatcher.BeginInvoke((Action)(() => _shellVisibilityService.LaunchTrader()));
            }
        }

        public void OnSync(IDialPadActionResult actionResult)
        {
        }

        public void Reset()
        {
        }

        /// <summary>
        /// Null or empty text clears the results. Other text is first rewritten by ApplyFilterRules
        /// and then passed to the user service.
        /// </summary>
        private void Search(string searchText)
        {
            if (!string.IsNullOrEmpty(searchText))
            {
                string rules = _searchHelper.ApplyFilterRules(searchText);
                var users = DynamicIntercomUserService.Search(rules) as IEnumerable<IDynamicIntercomUser>;
                // A fresh collection is filled item by item, so the view binds to a new list
                // instead of seeing a list change.
                FilteredList = new ObservableCollection<IDynamicIntercomUser>();
                foreach (var user in users) FilteredList.Add(user);
                return;
            }

            FilteredList = new ObservableCollection<IDynamicIntercomUser>();
        }

        /// <summary>
        /// Example: with 48 users listed and a new username, IsSelectable decides; with 49 listed,
        /// or a name already in the list (exact, case-sensitive match), the answer is false.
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
        /// Same limit and duplicate check as CanSelectUserToCall, but on the ongoing call's
        /// members, with a supported user version also required.
        /// </summary>
        private bool CanSelectUserToAddToCall(IDynamicIntercomUser user)
        {
            if (Button.Members.Count >= MaxParticipants || Button.Members.Any(u => u.UserName == user.UserName))
            {
                return false;
            }

            return DynamicIntercomUserService.IsUserOnSupportedVersion(user.UserVersion) && user.IsSelectable;
        }

        /// <summary>
        /// An open position of None forces Close, whatever ActionMode says. Only OngoingCall with a
        /// DynamicGroupIntercomViewModel underneath replaces Button; otherwise Button keeps its
        /// earlier value. Results of other types change nothing.
        /// </summary>
        public void SetDialPadState(
            AudioDeviceTarget openPosition,
            IDialPadActionResult actionResult)
        {
            if (actionResult is DynamicGroupIntercomDialPadActionResult result)
            {
                DialPadState = openPosition == AudioDeviceTarget.None
                    ? DynamicGroupIntercomDialPadMode.Close
                    : result.ActionMode;

                if (DialPadState == DynamicGroupIntercomDialPadMode.OngoingCall)
                {
                    if (result.ActiveConnection.Underlying is DynamicGroupIntercomViewModel button)
                    {
                        Button = button;
                    }
                }
            }
        }

        private void StartGroupCall(bool fromCallButton)
        {
            // Does nothing for an empty list or one of more than MaxParticipants.
            if (!UsersToCall.Any() || UsersToCall.Count > MaxParticipants) return;

            var openPosition = TraderDialPadService.OpenPosition;
            // Keeps the current collection instance, so the log and the call use this list even if
            // UsersToCall is replaced while the pad closes.
            var usersToCall = UsersToCall;

            TraderDialPadService.Close();

            var initiatedFrom = fromCallButton ? "Start Intercom button" : "pressing Enter";

            // If any user is SIP, the SIP message is logged and it carries no user count.
            _logService.Kpi(
                usersToCall.Any(x => x.IsSipDynamicUser)
                    ? $"SIP Dynamic Intercom started from dialpad via {initiatedFrom}."
                    : $"Dynamic Intercom started from dialpad via {initiatedFrom}. Number of users called: {usersToCall.Count}");

            DynamicIntercomUserService.OnGroupDynamicIntercomCall(usersToCall,
                InvokeSource.CallWellDialPad, device: openPosition);
        }
        /// <summary>
        /// A user is skipped if their username is already listed or they are not selectable; a
        /// repeat within the batch is caught because the first copy is already added. No
        /// MaxParticipants limit applies here, and StartGroupCall refuses a list over 49.
        /// </summary>
        private void AddUsersToCall(IEnumerable<IDynamicIntercomUser> users)
        {
            var usersAdded = false;

            foreach (var user in users)
            {
                if (UsersToCall.All(u => u.UserName != user.UserName) && user.IsSelectable)
                {
                    UsersToCall.Add(user);

                    usersAdded = true;
                }
            }

            // One log entry per batch, and only when at least one user was added.
            if (usersAdded)
            {
                _logService.Kpi("Users added to Call List from Recents");
            }
        }
        /// <summary>
        /// An early cancel returns without completing completionSource, so whoever awaits it gets
        /// no result from this call.
        /// </summary>
        private async Task EnrichSearchResults(string searchText, TaskCompletionSource<object> completionSource = null,
            CancellationTokenSource cancellationTokenSource = null)
        {
            if (cancellationTokenSource?.IsCancellationRequested ?? false)
            {
                return;
            }

            // Works on a copy of FilteredList, so a Search that runs in the meantime does not
            // change this list.
            var users = FilteredList.ToList();

            var tasks = new List<Task>
            {
                DynamicIntercomUserService.AssignUserStatuses(users, cancellationTokenSource)
            };

            // SIP users are only looked up while the call list is still empty.
            if (!UsersToCall.Any())
            {
                tasks.Add(DynamicIntercomUserService.GetSipUsers(searchText, cancellationTokenSource));
            }

            await _taskFactory.WhenAll(tasks.ToArray());

            // With no token source, null == false is false, so any SIP results are dropped; they
            // are only merged when a token source exists and was not cancelled.
            if (cancellationTokenSource?.IsCancellationRequested == false)
            {
                if (tasks.FirstOrDefault(t => t is Task<IEnumerable<IDynamicIntercomUser>>) is Task<IEnumerable<IDynamicIntercomUser>> sipTask)
                {
                    users.AddRange(sipTask.Result.ToList());
                }
            }

            // Set even after a cancel during WhenAll, sorted by FullName.
            FilteredList = new ObservableCollection<IDynamicIntercomUser>(users.OrderBy(x => x.FullName));
            // SetResult throws InvalidOperationException if the source was already completed.
            completionSource?.SetResult(null);
        }
    }
}
