/*
 * Wraps a dynamic intercom user as a global search row. Its Call command starts a dynamic intercom
 * call with that single user, and its Add command creates an intercom button for them; each then
 * closes the search through the supplied closable. Status and CanMakeCall start from the user's
 * status at construction, and both setters go through SetProperty so bound views see changes. A
 * private helper translates numeric status codes into DynamicIntercomUserStatus values.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using DrameNix.Common.Components.Logging;
using DrameNix.Common.Controls.Dialog;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DynamicIntercom;
using DrameNix.Common.Models;
using DrameNix.Contracts;
using QuabeVia.Components.DynamicIntercom;
using Prism.Commands;
using C9Logging.Contracts;
using C9CallTypes.Intercom.Contracts.Services.UserService;

namespace QuabeVia.Components.GlobalSearch
{
    public class GlobalSearchDynamicIntercomItem : GlobalSearchItemBase<IDynamicIntercomUser>
    {
        private readonly IDynamicIntercomUserService _dynamicIntercomUserService;
        private Task<Dictionary<string, AdhocRemoteSocketRequest>> _statusTask;
        private static ILogService _logService = LogService.Instance;
        private DynamicIntercomUserStatus _status;
        private bool _canMakeCall;

        public GlobalSearchDynamicIntercomItem(IDynamicIntercomUser underlying, IClosable closable, IDynamicIntercomUserService dynamicIntercomUserService, CancellationTokenSource cancellationTokenSource) : base(underlying)
        {
            _dynamicIntercomUserService = dynamicIntercomUserService;
            Status = underlying.Status;
            // CanMakeCall is derived from Status, so Status must be assigned first.
            CanMakeCall = DynamicIntercomExtension.CanMakeOutgoingCall(Status);

            CallIntercomCommand = new DelegateCommand(() =>
            {
                _logService.Kpi("Dynamic intercom initiated from global search result.");
                // The service takes a list, so the one user is wrapped in a single-element list;
                // the same holds for CreateIntercomButton below.
                _dynamicIntercomUserService.OnGroupDynamicIntercomCall(new List<IDynamicIntercomUser> { Underlying });

                closable.CloseCommand.Execute(CloseSource.User);
            });
            AddIntercomCommand = new DelegateCommand(() =>
            {
                _logService.Kpi("Intercom button created from global search result.");
                _dynamicIntercomUserService.CreateIntercomButton(new List<IDynamicIntercomUser> { Underlying });

                closable.CloseCommand.Execute(CloseSource.User);
            });
        }

        public ICommand CallIntercomCommand { get; }
        public ICommand AddIntercomCommand { get; }

        /// <summary>
        /// Maps a numeric status code to a status value: 0 Available, 1 Ringing, 2 Busy, 3 Away, 5
        /// InGroupCall. Any other code, including 4 and negatives, falls to the default and reads
        /// as Busy, so an unknown code never shows the user as available.
        /// </summary>
        private DynamicIntercomUserStatus UserStatusHandler(int status)
        {
            switch (status)
            {
                case 0:
                    return DynamicIntercomUserStatus.Available;
                case 1:
                    return DynamicIntercomUserStatus.Ringing;
                case 2:
                    return DynamicIntercomUserStatus.Busy;
                case 3:
                    return DynamicIntercomUserStatus.Away;
                case 5:
                    return DynamicIntercomUserStatus.InGroupCall;
                default:
                    return DynamicIntercomUserStatus.Busy;
            }
        }

        private void UpdateStatus(CancellationTokenSource cancellationTokenSource)
        {
            _statusTask.ContinueWith(t =>
            {
                if (!t.IsCompleted || cancellationTokenSource.IsCancellationRequested)
                    return;

                if (t.Result.TryGetValue(Underlying.UserName, out var result))
                {
                    Status = UserStatusHandler(result.DynamicIntercomStatus.Code);
                    CanMakeCall = DynamicIntercomExtension.CanMakeOutgoingCall(Status);
                }
            }, cancellationTokenSource.Token);
        }

        public DynamicIntercomUserStatus Status
        {
            get => _status;
            // Private setter: outside code can read the status but not change it, and SetProperty
            // raises a change notification only when the value differs.
            private set => SetProperty(ref _status, value);
        }

        public bool CanMakeCall
        {
            get => _canMakeCall;
            // Kept alongside Status and recomputed from it wherever this class sets the status.
            private set => SetProperty(ref _canMakeCall, value);
        }

        public override bool Selectable => true;

        public string LeftActionButtonText => "Add";
        public string RightActionButtonText => "Call";

        public string Label => Underlying.FullName;

        public override GlobalSearchItemType ItemType => GlobalSearchItemType.DynamicIntercom;
    }
}
