/*
 * Models one participant of a dynamic group intercom call as a bindable object whose property
 * changes notify the UI. Entering the Connecting state starts a timed removal: after the call's
 * connection timeout, the member is taken out of the call's Members collection on the dispatcher.
 * A later state change or StopRemoveConnectingMemberTask can cancel that removal first, and both
 * work through one shared CancellationTokenSource field. The user service supplies the lazily
 * cached email and decides CanBeRemoved from the user's version.
 */
using C9CallTypes.Intercom.Contracts;
using C9CallTypes.Intercom.Contracts.Services.UserService;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DispatcherProvider;
using Prism.Mvvm;
using System;
using System.Threading;

namespace C9CallTypes.Intercom
{
    public class DynamicGroupCallMember : BindableBase, IDynamicGroupCallMember, IDynamicIntercomUserStatus
    {
        private readonly ITaskFactory _taskFactory;
        private readonly IDynamicIntercomUserService _dynamicIntercomUserService;
        private readonly IGatewayService _gatewayService;
        private readonly IDispatcherProvider _dispatcherProvider;
        private DynamicIntercomConnectionStatus _connectionStatus;
        private DynamicIntercomUserStatus _status;
        private bool _isIcmMuteEnabled;

        /// <summary>
        /// Holds the token for the pending removal of a still-connecting member. It is null when
        /// none is pending, replaced on each new Connecting transition and disposed when cancelled.
        /// </summary>
        protected CancellationTokenSource IsConnectingCancellationTokenSource;

        private string _fullName;
        private string _email;
        private bool _canBeRemoved;
        private string _userVersion;

        /// <summary>
        /// Values go through the property setters, so the connection status can start the removal
        /// timer here when a call is given and the value differs from the stored one, and the user
        /// version sets CanBeRemoved at once.
        /// </summary>
        public DynamicGroupCallMember(
            ITaskFactory taskFactory, 
            IGatewayService gatewayService, 
            IDynamicIntercomUserService dynamicIntercomUserService, 
            IDispatcherProvider dispatcherProvider,
            string username,
            string name,
            IDynamicGroupIntercomViewModel call,
            DynamicIntercomUserStatus status,
            int userId,
            string socketId = null,
            string userVersion = null,
            DynamicIntercomConnectionStatus connectedStatus = DynamicIntercomConnectionStatus.Connecting,
            bool isIcmMuteEnabled = false)
        {
            _taskFactory = taskFactory;
            _dynamicIntercomUserService = dynamicIntercomUserService;
            _gatewayService = gatewayService;
            _dispatcherProvider = dispatcherProvider;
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
                // The previous value is kept so that leaving Connecting can be detected after
                // SetProperty overwrites the field; SetProperty returns false for an unchanged
                // value, so repeating the same status does nothing.
                DynamicIntercomConnectionStatus currenctConnectionStatus = _connectionStatus;

                if (!SetProperty(ref _connectionStatus, value)) return;
            
                if (_connectionStatus == DynamicIntercomConnectionStatus.Connecting && Call != null)
                {
                    // Any older pending removal is cancelled before a fresh source is created, so
                    // only the newest Connecting transition can remove the member.
                    IsConnectingCancellationTokenSource?.Cancel();
                    IsConnectingCancellationTokenSource?.Dispose();
                    IsConnectingCancellationTokenSource = new CancellationTokenSource();
                    // The callback checks this captured source rather than the field, which may
                    // since have been replaced or set to null.
                    CancellationTokenSource localTokenSource = IsConnectingCancellationTokenSource;

                    _taskFactory.DelayAndContinue(TimeSpan.FromSeconds(Call.ConnectionTimeOutInSeconds), _ =>
                    {
                        if (localTokenSource.IsCancellationRequested)
                        {
                            return;
                        }
                        _dispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            Call?.Members.Remove(this);
                        }));
                    });
                }
                else if (currenctConnectionStatus == DynamicIntercomConnectionStatus.Connecting)
                {
                    StopRemoveConnectingMemberTask();
                }
            }
        }

        public bool IsIcmMuteEnabled
        {
            get => _isIcmMuteEnabled;
            set => SetProperty(ref _isIcmMuteEnabled, value);
        }

        private IDynamicGroupIntercomViewModel Call { get; }

        public string UserName { get; set; }

        public string FullName
        {
            get => _fullName;
            set => SetProperty(ref _fullName, value);
        }

        /// <summary>
        /// The email is looked up once and cached; if the service returns null, it is looked up
        /// again on the next read.
        /// </summary>
        public string Email => _email ?? (_email = _dynamicIntercomUserService.GetEmail(UserName));

        public string SocketId { get; set; }

        public bool CanBeRemoved
        {
            get => _canBeRemoved;
            set => SetProperty(ref _canBeRemoved, value);
        }

        public string UserVersion
        {
            get => _userVersion;
            // CanBeRemoved is recomputed on every set, including null, and raises its own change
            // notification, while UserVersion itself raises none.
            set
            {
                _userVersion = value; 
                CanBeRemoved = _dynamicIntercomUserService.IsUserOnSupportedVersion(value);
            }
        }
        
        public DynamicIntercomUserStatus Status
        {
            get => _status;
            set => SetProperty(ref _status, value);
        }

        public int Id { get; set; }

        public void StopRemoveConnectingMemberTask()
        {
            IsConnectingCancellationTokenSource?.Cancel();
            IsConnectingCancellationTokenSource?.Dispose();
            IsConnectingCancellationTokenSource = null;
        }

        /// <summary>
        /// A member on voicemail counts as on the call, just as a connected one does.
        /// </summary>
        public bool IsOnCall()
        {
            return ConnectedStatus == DynamicIntercomConnectionStatus.Connected
                   || ConnectedStatus == DynamicIntercomConnectionStatus.OnVoicemail;
        }
    }
}
