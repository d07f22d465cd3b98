/*
 * Represents one participant in a dynamic group intercom call as a bindable model, holding their
 * identity, presence status and connection status for the UI. Its main logic is a six-second
 * watchdog: each time the connection status changes to Connecting, a delayed task is scheduled.
 * Unless the status has moved on first, that task removes the member from the owning call's member
 * list on the UI dispatcher. The version string also decides, through the user service, whether
 * the member can be removed.
 */
using System;
using System.Threading;
using C9CallTypes.Intercom.Contracts.Services;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.DynamicIntercom;
using Prism.Mvvm;
using C9CallTypes.Intercom.Contracts;
using C9CallTypes.Intercom.Contracts.Services.UserService;

namespace QuabeVia.Components.DialBoard
{
    public class DynamicGroupCallMember : BindableBase, IDynamicIntercomUserStatus
    {
        private readonly ITaskFactory _taskFactory;
        private readonly IDynamicIntercomUserService _dynamicIntercomUserService;
        private readonly IGatewayService _gatewayService;
        private readonly IDispatcherProvider _dispatcherProvider;

        private DynamicIntercomConnectionStatus _connectionStatus;
        private DynamicIntercomUserStatus _status;
        private bool _isIcmMuteEnabled;
        /// <summary>
        /// Cancels the pending removal task. It is replaced each time Connecting is entered and
        /// cleared by StopRemoveConnectingMemberTask.
        /// </summary>
        protected CancellationTokenSource IsConnectingCancellationTokenSource;
        private string _fullName;
        private string _email;
        private bool _canBeRemoved;
        private string _userVersion;

        public string UserName { get; set; }

        public string SocketId { get; set; }

        private Button.DynamicGroupIntercomViewModel Call { get; }

        public DynamicGroupCallMember(ITaskFactory taskFactory, IGatewayService gatewayService, IDynamicIntercomUserService dynamicIntercomUserService, IDispatcherProvider dispatcherProvider, string username, string name, Button.DynamicGroupIntercomViewModel call, DynamicIntercomUserStatus status, int userId, string socketId = null, string userVersion = null, DynamicIntercomConnectionStatus connectedStatus = DynamicIntercomConnectionStatus.Connecting, bool isIcmMuteEnabled = false)
        {
            _taskFactory = taskFactory;
            _dynamicIntercomUserService = dynamicIntercomUserService;
            _gatewayService = gatewayService;
            _dispatcherProvider = dispatcherProvider;
            // Call is assigned before ConnectedStatus below because the status setter only starts
            // the removal timer when Call is non-null.
            Call = call;
            UserName = username;
            FullName = name;
            Status = status;
            SocketId = socketId;
            UserVersion = userVersion;
            Id = userId;
            ConnectedStatus = connectedStatus;
            IsIcmMuteEnabled = isIcmMuteEnabled;
        }
            
        public DynamicIntercomConnectionStatus ConnectedStatus
        {
            get => _connectionStatus;
            set
            {
                // The old value is kept so that leaving Connecting for any other status can cancel
                // the timer.
                var wasConnectingState = _connectionStatus;
                if (SetProperty(ref _connectionStatus, value))
                {
                    if (_connectionStatus == DynamicIntercomConnectionStatus.Connecting && Call != null)
                    {
                        // Any earlier timer is cancelled before its source is disposed, so a
                        // pending callback from a previous Connecting phase returns instead of
                        // removing the member.
                        IsConnectingCancellationTokenSource?.Cancel();
                        IsConnectingCancellationTokenSource?.Dispose();
                        IsConnectingCancellationTokenSource = new CancellationTokenSource();
                        // The callback checks this captured source rather than the field, so it
                        // tests the token from its own phase even after the field is replaced or
                        // set to null.
                        var localTokenSource = IsConnectingCancellationTokenSource;
                        _taskFactory.DelayAndContinue(TimeSpan.FromSeconds(6), t =>
                        {
                            if (localTokenSource.IsCancellationRequested)
                            {
                                return;
                            }

                            // Removal runs on the dispatcher thread rather than the delay task's
                            // thread; if nothing cancelled the token within 6 seconds, the member
                            // is dropped from the call.
                            _dispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                Call?.Members.Remove(this);
                            }));
                        });
                    }
                    else if(wasConnectingState == DynamicIntercomConnectionStatus.Connecting)
                    {
                        StopRemoveConnectingMemberTask();
                    }
                }
            }
        }

        public bool IsIcmMuteEnabled
        {
            get => _isIcmMuteEnabled;
            set => SetProperty(ref _isIcmMuteEnabled, value);
        }

        public string FullName
        {
            get => _fullName;
            set => SetProperty(ref _fullName, value);
        }

        public bool CanBeRemoved
        {
            get => _canBeRemoved;
            set => SetProperty(ref _canBeRemoved, value);
        }
        public string UserVersion
        {
            get => _userVersion;
            set
            {
                _userVersion = value;
                // CanBeRemoved is recomputed on every assignment, even a repeated one, while
                // UserVersion itself raises no change notification.
                CanBeRemoved = _dynamicIntercomUserService.IsUserOnSupportedVersion(value);
            }
        }

        public string Email
        {
            // The email is fetched from the user service on first read and then cached. A null
            // result is not cached, so the service is asked again on the next read.
            get => _email ?? (_email = _dynamicIntercomUserService.GetEmail(UserName));
        }

        public DynamicIntercomUserStatus Status
        {
            get => _status;
            set => SetProperty(ref _status, value);
        }
        public int Id { get; set; }

        /// <summary>
        /// Cancels and disposes the removal timer and leaves the field null, so the next Connecting
        /// transition creates a fresh source.
        /// </summary>
        public void StopRemoveConnectingMemberTask()
        {
            IsConnectingCancellationTokenSource?.Cancel();
            IsConnectingCancellationTokenSource?.Dispose();
            IsConnectingCancellationTokenSource = null;
        }


        /// <summary>
        /// Muted counts as being on the call; Connecting and any other status do not.
        /// </summary>
        public bool IsOnCall()
        {
            return ConnectedStatus == DynamicIntercomConnectionStatus.Connected ||
                ConnectedStatus == DynamicIntercomConnectionStatus.Muted;
        }
    }
}
