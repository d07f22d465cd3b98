/*
 * Manages the audio broadcast channels: it loads their definitions after login, connects or
 * disconnects each one through the gateway, mutes or restores all subscribed channels at once, and
 * polls per-channel output levels on a long-running background worker. InitializeAsync builds
 * Clients and starts the worker when any channel exists. SubscribeAsync and TurnOnOffVolumeAsync
 * change client flags, then signal the worker's wait handle or restart it so levels follow the new
 * state. _syncRoot guards the worker's snapshot and per-client updates against concurrent
 * subscription changes and the mute toggle. Stopping the worker means cancelling its token,
 * setting the wait handle and waiting on its task.
 */
using C9CallTypes.AudioBroadcast;
using C9CallTypes.AudioBroadcast.Contracts;
using MineTra.Contracts;
using DrameNix.Common;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Concurrency;
using DrameNix.Common.Models;
using DrameNix.Common.Services;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.UIClickMode;
using DrameNix.Contracts;
using Prism.Ioc;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.DialPadState.CloudHub;
using C9CloudHub.Contracts.Services;
using QuabeVia.Components.Authentication.LoginServices;
using C9Logging.Contracts;

namespace QuabeVia.Components.Broadcast
{
    public class BroadcastService : BindableBase, IBroadcastService
    {
        private readonly ILogService _logService;
        private readonly IGatewayService _gatewayService;
        private readonly IRestCallService _restCallService;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly INetworkConnectivityService _networkConnectivityService;
        private readonly IApplicationSizeService _applicationSizeService;
        private readonly IAudioDeviceManager _audioDeviceManager;
        private readonly ICloudHubService _cloudHubService;
        private readonly IUIClickModeService _uiClickModeService;
        private readonly IContainerProvider _containerProvider;
        private readonly INotificationService _notificationService;
        /// <summary>
        /// Resolved from the container on first use, in InitializeAsync, rather than injected
        /// through the constructor.
        /// </summary>
        private readonly Lazy<ILoginDataManager> _loginDataManager;
        private readonly ITaskFactory _taskFactory;
        /// <summary>
        /// Token source of the running worker; the worker's finally block sets it back to null.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        /// <summary>
        /// Null until InitializeAsync runs with broadcast enabled; after that it is a list,
        /// possibly empty, and never null.
        /// </summary>
        private IList<IMulticastClient> _clients;
        private bool _hasSubscription;
        private bool _isBroadCastOpen;
        private bool _isTurningOnOffVolume;
        /// <summary>
        /// While true, SubscribeAsync only flips Subscribed without a gateway call, and
        /// GetSubscribedClients returns nothing.
        /// </summary>
        private bool _isVolumeTurnedOff;
        private int _volume;
        private Task _volumePollingTask;
        /// <summary>
        /// Lets the worker sleep between polls yet be woken early; created in
        /// StartCheckingChannelOutputLevel and disposed by the worker when it exits.
        /// </summary>
        private AutoResetEvent _waitHandle;
        private readonly object _syncRoot = new object();
        private bool _hasChannels;
        private static readonly int RECONNECT_AFTER_COUNT = 10;
        /// <summary>
        /// Kept up to date by the connectivity events below; while it is true the worker treats
        /// every client as blocked and reports zero levels.
        /// </summary>
        private bool _networkDown;

        public BroadcastService(ILogService logService, ITaskFactory taskFactory, IGatewayService gatewayService, IRestCallService restCallService, IUserPreferenceCacheService userPreferenceCacheService, INetworkConnectivityService networkConnectivityService, IApplicationSizeService applicationSizeService, IAudioDeviceManager audioDeviceManager, ICloudHubService cloudHubService, INotificationService notificationService, IUIClickModeService uiClickModeService, IContainerProvider containerProvider)
        {
            _logService = logService;
            _taskFactory = taskFactory;
            _gatewayService = gatewayService;
            _restCallService = restCallService;
            _audioDeviceManager = audioDeviceManager;
            _cloudHubService = cloudHubService;
            _uiClickModeService = uiClickModeService;
            _userPreferenceCacheService = userPreferenceCacheService;
            _networkConnectivityService = networkConnectivityService;
            _applicationSizeService = applicationSizeService;
            _networkConnectivityService.NoInternetConnection += () => { _networkDown = true; };
            _networkConnectivityService.InternetAvailable += () => { _networkDown = false; };
            _containerProvider = containerProvider;
            _notificationService = notificationService;
            _loginDataManager = new Lazy<ILoginDataManager>(() => _containerProvider.Resolve<ILoginDataManager>());
        }

        public IList<IMulticastClient> Clients
        {
            get => _clients;
            set => SetProperty(ref _clients, value);
        }

        public bool IsTurningOnOffVolume
        {
            get => _isTurningOnOffVolume;
            set => SetProperty(ref _isTurningOnOffVolume, value);
        }

        public bool IsVolumeTurnedOff
        {
            get => _isVolumeTurnedOff;
            set => SetProperty(ref _isVolumeTurnedOff, value);
        }

        public int VoiceLevel
        {
            get => _volume;
            // Set by the worker to the integer mean of the status bytes of the clients it polled,
            // or to 0 when none were polled.
            private set => SetProperty(ref _volume, value);
        }

        public bool HasSubscription
        {
            get => _hasSubscription;
            private set => SetProperty(ref _hasSubscription, value);
        }

        public bool IsBroadCastOpen
        {
            get => _isBroadCastOpen;
            set => SetProperty(ref _isBroadCastOpen, value);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Hands the blocking stop to the task factory through the async wrapper; Dispose
            // returns without waiting for it to finish.
            if (disposing)
                StopCheckingChannelOutputLevelAsync();
        }

        /// <summary>
        /// Clears reconnect state only if the client is still subscribed and volume is on;
        /// otherwise Reconnecting stays true. The worker skips reconnecting clients, so clearing it
        /// resumes level polling for that channel.
        /// </summary>
        public void StopReconnecting(IMulticastClient client)
        {
            lock (_syncRoot)
            {
                if (!client.Reconnecting)
                    return;
                if (client.Subscribed && !IsVolumeTurnedOff)
                {
                    client.Reconnecting = false;
                    client.ConnectionFailedCount = 0;
                    _logService.Info($"Broadcast reconnect succeed, ICE state back to normal: {client.ButtonLabel}, {client.C9RefNum}, {client.Ip}, {client.Port}");
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public async Task InitializeAsync()
        {
            // Does nothing unless the user preference enables audio broadcast, in which case
            // Clients, HasChannels and the worker stay untouched.
            if (_userPreferenceCacheService.General.EnableUserAudioBroadcast)
            {
                try
                {
                    var response = await _loginDataManager.Value.LoadBroadcastChannelsAsync(_loginDataManager.Value.LoggedInWithCachedData, new CancellationTokenSource());
                    if (response.IsSuccessStatusCode && response.Data != null)
                    {
                        // Each MulticastClient receives this service, along with the gateway and
                        // device manager it needs to manage its own connection.
                        Clients = response.Data.Select(x => new MulticastClient(x, _gatewayService, this, _audioDeviceManager, _cloudHubService, _uiClickModeService, _logService)).OfType<IMulticastClient>().ToList();
                    }
                    else
                    {
                        // A failed response, like an exception below, leaves an empty collection
                        // instead of null, so later LINQ calls on Clients do not throw.
                        Clients = new System.Collections.ObjectModel.ObservableCollection<IMulticastClient>();
                    }
                }
                catch (Exception ex)
                {
                    _logService.Info("LoadBroadcastChannelsAsync task errored with exceptions " + ex.Message);
                    Clients = new System.Collections.ObjectModel.ObservableCollection<IMulticastClient>();
                }

                // Hub buttons and the polling worker are only set up when at least one channel
                // came back.
                HasChannels = Clients != null && Clients.Any();
                if (HasChannels)
                {
                    _cloudHubService.SetupButtons(Clients.ToList());
                }
                var cntr = Clients?.Count ?? 0;
                _logService.Info($"Received {cntr} broadcast streams from server");
                if (HasChannels)
                {
                    StartCheckingChannelOutputLevel();
                }
            }
        }

        /// <summary>
        /// Using foreach and separate WaitHandle controls to allow enumerating given collection more than once and to be able to cancel waiting on demand
        /// </summary>
        /// <param name="cancellationTokenSource"></param>
        private void MonitorVolume(CancellationTokenSource cancellationTokenSource)
        {
            _logService.Info($"Broadcast volumne output worker started");
            try
            {
                while (true)
                {
                    IList<IMulticastClient> clients;
                    lock (_syncRoot)
                    {
                        // The snapshot is copied under the lock so it can be enumerated while
                        // other threads change subscriptions; the network flag is read per
                        // element, so a drop excludes every client.
                        clients = Clients.Where(s => s.Subscribed && !s.Reconnecting && !_networkDown).ToList();
                    }
                    var unblockedClientsCnt = 0;
                    var totalOutputSpeakerVolume = 0;
                    foreach (var client in clients)
                    {
                        cancellationTokenSource.Token.ThrowIfCancellationRequested();

                        var outputSpeakerVolume = client.OutputSpeaker;
                        // The gateway call runs outside the lock; it returns a status byte used as
                        // the voice level and updates the speaker volume through the ref argument.
                        var statusByte = _gatewayService.GetBroadcastChannelOutputVolume(client, ref outputSpeakerVolume);

                        lock (_syncRoot)
                        {
                            // Checked again because the client may have been unsubscribed, marked
                            // reconnecting or lost the network during the gateway call; such
                            // clients are zeroed and left out of the average.
                            if (client.Subscribed && !client.Reconnecting && !_networkDown)
                            {
                                client.OutputSpeaker = outputSpeakerVolume;
                                client.VoiceLevel = statusByte;
                                totalOutputSpeakerVolume += statusByte;
                                unblockedClientsCnt++;
                            }
                            else
                            {
                                client.VoiceLevel = 0;
                                client.OutputSpeaker = 0;
                            }
                        }
                    }

                    cancellationTokenSource.Token.ThrowIfCancellationRequested();
                    if (unblockedClientsCnt > 0)
                    {
                        // Integer division: two polled clients with status bytes 40 and 61 give
                        // 101 / 2 = 50.
                        VoiceLevel = totalOutputSpeakerVolume / unblockedClientsCnt;
                        // Polls about every 30 ms while any channel is live and every second
                        // otherwise; SubscribeAsync and StopCheckingChannelOutputLevel set the
                        // handle to cut the wait short, and the auto-reset event rearms after each
                        // wake.
                        _waitHandle.WaitOne(30);
                    }
                    else
                    {
                        VoiceLevel = 0;
                        _waitHandle.WaitOne(1000);
                    }
                }
            }
            catch (OperationCanceledException)
            {
                return;
            }
            catch (Exception)
            {
                // Any other exception also ends the worker without logging it; polling only
                // resumes once StartCheckingChannelOutputLevel is called again.
                return;
            }
            finally 
            {
                // Clearing the shared fields makes later null-conditional calls in
                // StopCheckingChannelOutputLevel and SubscribeAsync do nothing until a new worker
                // is started.
                _cancellationTokenSource = null;
                _waitHandle?.Dispose();
                _waitHandle = null;
                _logService.Info($"Broadcast volumne output worker stopped");
            }
        }

        public void StartCheckingChannelOutputLevel()
        {
            // These fields are overwritten, so callers stop the previous worker first, as
            // TurnOnOffVolumeAsync does; the token source goes to the task as its state argument.
            _waitHandle = new AutoResetEvent(false);
            _cancellationTokenSource = new CancellationTokenSource();
            _volumePollingTask = _taskFactory.StartNew((cts) => MonitorVolume((CancellationTokenSource)cts), _cancellationTokenSource, TaskCreationOptions.LongRunning);
        }

        public void StopCheckingChannelOutputLevel()
        {
            // Cancelling alone would leave a sleeping worker waiting up to a second, so the handle
            // is set to wake it at once; Wait then blocks until its finally block has run.
            _cancellationTokenSource?.Cancel();
            _waitHandle?.Set();
            _volumePollingTask?.Wait();
            _volumePollingTask?.Dispose();
            _volumePollingTask = null;
        }

        public async Task StopCheckingChannelOutputLevelAsync()
        {
            // Runs the blocking stop on the task factory so the caller's thread is not held while
            // the worker drains.
            await _taskFactory.StartNew(StopCheckingChannelOutputLevel);
        }

        /// <summary>
        /// Toggles a channel's subscription: a subscribed channel given a device is reconnected on
        /// that device, a subscribed channel without one is disconnected, and an unsubscribed one
        /// is connected to the target device.
        /// </summary>
        public async Task SubscribeAsync(IMulticastClient client, AudioDeviceTarget? device)
        {
            var targetDevice = device ?? _audioDeviceManager.GetTargetDevice(CallType.AudioBroadcast);
            // Read separately so a channel that gets unsubscribed can be reset to the current
            // default device.
            var defaultDevice = _audioDeviceManager.GetTargetDevice(CallType.AudioBroadcast);
            lock (_syncRoot)
            {
                // Don't allow connection until audio device is specified
                if (targetDevice == AudioDeviceTarget.None && !client.Subscribed)
                {
                    _notificationService.Publish("Failed to connect to channel, due to unspecified device error.",
                        NotificationLevel.Error);
                    return;
                }

                // Marks the operation as in progress until the end of the method, including when
                // the muted path below returns early.
                client.Subscribing = true;
                if (IsVolumeTurnedOff)
                {
                    // While muted no gateway call is made; the flag alone changes, and
                    // TurnOnOffVolumeAsync connects every channel still subscribed when volume
                    // comes back on.
                    client.Subscribed = !client.Subscribed;
                    HasSubscription = Clients.Any(s => s.Subscribed);
                    client.Subscribing = false;

                    return;
                }
            }
            _logService.Info($"Change broadcast channel subscription state: {client.ButtonLabel}, {client.C9RefNum}, {client.Ip}, {client.Port}, current state={client.Subscribed}");

            // Holds whether the chosen gateway operation succeeded, whether it was a connect or a
            // disconnect.
            var connected = false;
            if (client.Subscribed)
            {
                if (device.HasValue)
                {
                    await _gatewayService.DisconnectFromListenOnlyMulticastChAsync(client);
                    // Setting Subscribed to false here lets the flip below turn it back to true on
                    // success: true, then false, then true again on the new device.
                    client.Subscribed = false;
                    connected = await _gatewayService.ConnectListenOnlyMulticastChAsync(client, targetDevice);
                }
                else
                    connected = await _gatewayService.DisconnectFromListenOnlyMulticastChAsync(client);
            }
            else
            {
                connected = await _gatewayService.ConnectListenOnlyMulticastChAsync(client, targetDevice);
            }

            _logService.Info($"Change broadcast channel subscription state completed: {client.C9RefNum}, result={connected}");

            if (connected)
            {
                lock (_syncRoot)
                {
                    // Only a successful gateway call changes the state; a failure leaves
                    // Subscribed as it was and sets FailedSubscription instead.
                    client.Subscribed = !client.Subscribed;
                    // Clear session state
                    if (!client.Subscribed)
                    {
                        client.VoiceLevel = 0;
                        client.OutputSpeaker = 0;
                        client.AudioDeviceType = defaultDevice;
                    }

                    if (client.Subscribed)
                    {
                        // A fresh subscription ends any reconnect cycle and records the device the
                        // channel now plays on.
                        client.Reconnecting = false;
                        client.ConnectionFailedCount = 0;
                        client.AudioDeviceType = targetDevice;
                    }

                    HasSubscription = Clients.Any(s => s.Subscribed);
                    // Wakes the worker so levels reflect the change without waiting out the
                    // current pause.
                    _waitHandle?.Set();
                }

                client.FailedSubscription = false;
            }   
            else
                client.FailedSubscription = true;

            client.Subscribing = false;
            // Refreshes the channel's hub button after success or failure alike.
            _cloudHubService.UpdateButton(client, false);
        }

        /// <summary>
        /// Muting disconnects every subscribed channel but keeps Subscribed true, so unmuting can
        /// reconnect each one on its saved AudioDeviceType; a channel that fails to reconnect loses
        /// its subscription and is flagged as failed.
        /// </summary>
        public async Task TurnOnOffVolumeAsync()
        {
            lock (_syncRoot)
            {
                IsTurningOnOffVolume = true;
            }
            _logService.Info($"about to turn on/off all broadcast channel volume, current state: {IsVolumeTurnedOff}");
            foreach (var client in Clients.Where(x => x.Subscribed))
            {
                // IsVolumeTurnedOff still holds the old state here, so false means volume is being
                // turned off now.
                if (!IsVolumeTurnedOff)
                {
                    _gatewayService.DisconnectFromListenOnlyMulticastCh(client);
                }
                else
                {
                    if (!_gatewayService.ConnectListenOnlyMulticastCh(client, client.AudioDeviceType))
                    {
                        lock (_syncRoot)
                        {
                            client.Subscribed = false;
                            client.FailedSubscription = true;
                        }
                    }
                }
                _cloudHubService.UpdateButton(client, false);
            }
            _logService.Info($"volumn on/off completed, current state: {IsVolumeTurnedOff}");

            lock (_syncRoot)
            {
                // The flag flips only after every gateway call has been made.
                IsVolumeTurnedOff = !IsVolumeTurnedOff;
                if (IsVolumeTurnedOff)
                {
                    // Once muted, pending reconnect attempts are dropped, since those channels are
                    // disconnected on purpose.
                    foreach (var client in Clients.Where(c => c.Reconnecting))
                    {
                        client.ConnectionFailedCount = 0;
                        client.Reconnecting = false;
                        _cloudHubService.UpdateButton(client, false);
                    }
                }
            }

            // Unmuting restarts the worker with a fresh token and wait handle; muting stops it and
            // zeroes every level so the UI shows silence.
            if (!IsVolumeTurnedOff)
            {
                await StopCheckingChannelOutputLevelAsync();
                StartCheckingChannelOutputLevel();
            }
            else
            {
                await StopCheckingChannelOutputLevelAsync();
                foreach (var client in Clients)
                {
                    client.VoiceLevel = 0;
                    _cloudHubService.UpdateButton(client, false);
                }
                VoiceLevel = 0;
            }

            IsTurningOnOffVolume = false;
        }

        public IEnumerable<IMulticastClient> GetSubscribedClients()
        {
            lock (_syncRoot)
            {
                // Returns a copy; when there are no channels or volume is off, the result is empty
                // even if clients are marked subscribed.
                if (Clients != null && Clients.Any() && !IsVolumeTurnedOff)
                    return Clients.Where(x => x.Subscribed).ToList();
            }

            return Enumerable.Empty<IMulticastClient>();
        }

        /// <summary>
        /// Set by InitializeAsync from whether any channel was loaded.
        /// </summary>
        public bool HasChannels
        {
            get => _hasChannels;
            set => SetProperty(ref _hasChannels, value);
        }
    }

}
