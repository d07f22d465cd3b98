/*
 * Wraps a dynamic intercom colleague as a selectable global search result with Add and Call
 * actions. The constructor takes the colleague's reported status and decides whether calling is
 * allowed. It then builds two commands. Each command logs a KPI event, passes a one-element user
 * list to the user service, and closes the search view through the supplied closable. Status and
 * CanMakeCall can change only inside this class. Label and the two button captions are fixed or
 * come straight from the underlying user.
 */
using System.Collections.Generic;
using DrameNix.Common.DialPadState;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using C9CallTypes.Intercom.Contracts.Services.UserService;
using C9Logging.Contracts;
using MineTra.Contracts;
using DrameNix.Common;
using DrameNix.Common.Components.Logging;
using DrameNix.Common.Controls.Dialog;
using DrameNix.Common.Models;
using QuabeVia.Components.GlobalSearch;
using Prism.Commands;

namespace C9CallTypes.Intercom.Wpf.GlobalSearchView
{
    public static class DynamicIntercomExtension
    {
        /// <summary>
        /// Only Available and AvailableOnlyHold permit an outgoing call. Busy, Idle, BusyMC and
        /// every other status value return false.
        /// </summary>
        public static bool CanMakeOutgoingCall(this DynamicIntercomUserStatus status)
            => status == DynamicIntercomUserStatus.Available || status == DynamicIntercomUserStatus.AvailableOnlyHold;
    }
    /// <summary>
    /// Global search result for a dynamic intercom colleague, offering Add (create a button) and
    /// Call.
    /// </summary>
    public class GlobalSearchDynamicIntercomItem : GlobalSearchItemBase<IDynamicIntercomUser>
    {
        private readonly IDynamicIntercomUserService _dynamicIntercomUserService;
        /// <summary>
        /// Static, so every item of this type shares one log service instance.
        /// </summary>
        private static ILogService _logService = LogService.Instance;
        private Task<Dictionary<string,AdhocRemoteSocketRequest>> _statusTask;
        private DynamicIntercomUserStatus _status;
        private bool _canMakeCall;


        public GlobalSearchDynamicIntercomItem(IDynamicIntercomUser underlying,
                                               IClosable closable,
                                               IDynamicIntercomUserService dynamicIntercomUserService,
                                               System.Threading.CancellationTokenSource cancellationTokenSource) : base(underlying)
        {
            _dynamicIntercomUserService = dynamicIntercomUserService;
            // Status is assigned before CanMakeCall because the next line reads it. For example, a
            // non-SIP user reported as Busy gets CanMakeCall false, while a SIP user with the same
            // status gets true.
            Status                      = underlying.Status;
            // SIP dynamic users can be called whatever their status reports.
            CanMakeCall = Status.CanMakeOutgoingCall() || underlying.IsSipDynamicUser;

            // Created without a can-execute predicate, so the command itself does not check
            // CanMakeCall before running.
            CallIntercomCommand = new DelegateCommand(() =>
            {
                _logService.Kpi("Dynamic intercom initiated from global search result.");
                // The single underlying user is wrapped in a one-element list, so a call to one
                // colleague goes through the service's group-call entry point.
                _dynamicIntercomUserService.OnGroupDynamicIntercomCall(new List<IDynamicIntercomUser> {Underlying}, InvokeSource.Ui);
                // Both actions close the search view once the request has been made.
                closable.CloseCommand.Execute(CloseSource.ClickOnRedirectOption);
            });

            AddIntercomCommand = new DelegateCommand(() =>
            {
                _logService.Kpi("Intercom button created from global search result.");
                // Like the call command, the button request wraps only the underlying user in a
                // list.
                _dynamicIntercomUserService.CreateIntercomButton(new List<IDynamicIntercomUser> { Underlying }, false);
                closable.CloseCommand.Execute(CloseSource.ClickOnRedirectOption);
            });
        }

        /// <summary>
        /// Both commands are created once in the constructor and never replaced, so bindings can
        /// read them once.
        /// </summary>
        public ICommand CallIntercomCommand { get; }
        public ICommand AddIntercomCommand  { get; }
        
        /// <summary>
        /// Known codes map to the matching status; any other code is treated as Available.
        /// </summary>
        private DynamicIntercomUserStatus UserStatusHandler(int status)
        {
            switch (status)
            {
                case (int) DynamicIntercomUserStatus.Busy:
                    return DynamicIntercomUserStatus.Busy;
                case (int) DynamicIntercomUserStatus.Idle:
                    return DynamicIntercomUserStatus.Idle;
                case (int) DynamicIntercomUserStatus.Available:
                    return DynamicIntercomUserStatus.Available;
                case (int) DynamicIntercomUserStatus.AvailableOnlyHold:
                    return DynamicIntercomUserStatus.AvailableOnlyHold;
                case (int) DynamicIntercomUserStatus.BusyMC:
                    return DynamicIntercomUserStatus.BusyMC;
                default:
                    return DynamicIntercomUserStatus.Available;
            }
        }

        private void UpdateStatus(System.Threading.CancellationTokenSource cancellationTokenSource)
        {
            _statusTask.ContinueWith(t =>
            {
                // A cancelled search discards late status results, so a closed search does not
                // update its items.
                if (t.IsCompleted && !cancellationTokenSource.IsCancellationRequested)
                {
                    if (t.Result.TryGetValue(Underlying.UserName, out var userItem))
                    {
                        Status = UserStatusHandler(userItem.DynamicIntercomStatus.Code);
                        // Unlike in the constructor, a status refresh takes no account of
                        // IsSipDynamicUser.
                        CanMakeCall = Status.CanMakeOutgoingCall();
                    }
                }
            },cancellationTokenSource.Token);
        }

        public DynamicIntercomUserStatus Status
        {
            get => _status;
            // The private setter means that after construction only code in this class changes the
            // status.
            private set => SetProperty(ref _status, value);
        }

        public bool CanMakeCall
        {
            get => _canMakeCall;
            private set => SetProperty(ref _canMakeCall, value);
        }

        public override bool Selectable => true;
        /// <summary>
        /// The "Add" caption pairs with AddIntercomCommand, and "Call" with CallIntercomCommand.
        /// </summary>
        public string LeftActionButtonText => "Add";
        public string RightActionButtonText => "Call";
        /// <summary>
        /// The shown label is the user's full name, not the user name.
        /// </summary>
        public string Label => Underlying.FullName;
            
        public override GlobalSearchItemType ItemType => GlobalSearchItemType.DynamicIntercom;
    }
}
