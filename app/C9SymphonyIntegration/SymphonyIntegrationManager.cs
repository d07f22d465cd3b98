/*
 * Keeps an external named-pipe client in step with this application's call buttons, audio devices,
 * intercom and do-not-disturb state, and passes the client's requests on to a receiver. Button
 * changes from the cloud hub are converted to ButtonState, stored in a shared ISymphonyCache and
 * pushed through SymphonyNamedPipeSender, with each conversion, cache change and send run together
 * as one action on a queue that the constructor creates and starts. Audio, intercom and
 * do-not-disturb events go straight to the sender. A full snapshot is sent on login and on every
 * pipe connection; after a disconnect the sender is reset and the server is started again. An
 * optional background loop streams the intercom input level until an unsubscribe request, a
 * log-off or a newer subscribe cancels it.
 */
using C9CallTypes.Intercom.Contracts.Services;
using C9CallTypes.Intercom.Contracts.Services.UserService;
using C9Logging.Contracts;
using C9CloudHub.Contracts.Elements.Buttons;
using C9CloudHub.Contracts.Services;
using DrameNix.Common.Concurrency;
using C9LocalController.Protocol;
using C9NamedPipe;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.ProductType;
using DrameNix.Common.Services;
using DrameNix.Common.Notification;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using C9SymphonyIntegration.EventsArgs;
using AudioDeviceChangedInfo = DrameNix.Common.Components.Audio.AudioDeviceChangedInfo;

namespace C9SymphonyIntegration
{
    public class SymphonyIntegrationManager : ISymphonyIntegrationManager, ISymphonyNamedPipeClient, ICloudhubListener, IIntercomListener
    {
        private readonly ILogService _logService;
        private readonly IAudioDeviceManager _audioDeviceManager;
        private readonly IDndService _dndService;
        private readonly IIntercomService _intercomService;
        private readonly INamedPipeServer _namedPipeServer;
        private readonly ISymphonyNamedPipeReceiver _symphonyNamedPipeReceiver;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly ITraderProductTypeService _productTypeService;
        /// <summary>
        /// Runs the cache-and-send actions for button changes and the cache clearing on log-off;
        /// the same queue is also handed to the sender.
        /// </summary>
        private readonly IConcurrentActionPriorityQueue _queue;
        /// <summary>
        /// Concrete sender. Other members reach it through the PipeSender interface, while Reset
        /// after a disconnect and the input-level sends call it directly.
        /// </summary>
        private readonly SymphonyNamedPipeSender _pipeSender;
        private readonly ITaskFactory _taskFactory;
        /// <summary>
        /// Token source of the running input-level loop, or null when no loop runs. Each loop pass
        /// replaces it, and cancelling it interrupts the loop's pending delay, which ends the loop.
        /// </summary>
        private CancellationTokenSource _icmInputLevelCancellationSrc;

        /// <summary>
        /// All event subscriptions and listener registrations happen here, so events are forwarded
        /// to the sender as soon as the object exists, even before Initialize starts the pipe
        /// server.
        /// </summary>
        public SymphonyIntegrationManager(ILogService                logService,
                                          ICloudHubService            cloudHubService,
                                          IIntercomService            intercomService,
                                          IDynamicIntercomUserService dynamicIntercomUserService,
                                          IAudioDeviceManager         audioDeviceManager,
                                          IDndService                 dndService,
                                          INamedPipeServer            symphonyNamedPipeServer,
                                          ISymphonyNamedPipeReceiver  symphonyNamedPipeReceiver,
                                          IUserPreferenceCacheService userPreferenceCacheService,
                                          ITraderProductTypeService   productTypeService,
                                          IConcurrentActionQueueFactory queueFactory,
                                          IAudioControl audioControl,
                                          ISymphonyCache symphonyCache,
                                          ITaskFactory taskFactory)
        {
            _logService                  = logService;
            _audioDeviceManager          = audioDeviceManager;
            _dndService                  = dndService;
            _intercomService             = intercomService;
            _namedPipeServer             = symphonyNamedPipeServer;
            _symphonyNamedPipeReceiver   = symphonyNamedPipeReceiver;
            _userPreferenceCacheService  = userPreferenceCacheService;
            _productTypeService          = productTypeService;
            _taskFactory                 = taskFactory;
            Cache                        = symphonyCache;

            // Started before the listener registrations below, so button actions enqueued by early
            // callbacks have a running queue.
            _queue = queueFactory.Create();
            _queue.Start();

            // The sender shares the cache and the queue with this manager.
            _pipeSender = new SymphonyNamedPipeSender(logService, symphonyNamedPipeServer, symphonyCache, _queue, audioControl, audioDeviceManager);

            // The tracker is created here but held by the receiver; its StatusChanged events are
            // relayed to the pipe as intercom user status messages.
            var intercomStatusTracker = new IntercomStatusTracker(_logService, dynamicIntercomUserService);
            intercomStatusTracker.StatusChanged += OnIntercomUserStatusUpdate;
            _symphonyNamedPipeReceiver.IntercomStatusTracker = intercomStatusTracker;

            // Registration lets the cloud hub and intercom services call the listener methods of
            // this object.
            cloudHubService.RegisterListener(this);
            intercomService.RegisterListener(this);

            audioDeviceManager.OnAudioDevicesRefreshed += OnAudioDevicesRefreshed;
            audioDeviceManager.OnDeviceChanged         += OnDeviceChanged;
            dndService.OnIntercomDndToggled           += OnIntercomDoNotDisturbToggled;
        }

        public bool IsNamedPipeConnected => _namedPipeServer.IsConnected;

        /// <summary>
        /// Starts the pipe server on the cache's pipe name with this object as its client, so
        /// connection events and requests arrive at the Notify methods below. NotifyDisconnected
        /// calls it again to accept the next connection.
        /// </summary>
        public async Task Initialize()
        {
            await _namedPipeServer.StartAsync(Cache.PipeName, this);
        }

        /// <summary>
        /// Adding takes the same path as updating.
        /// </summary>
        public void AddButton(ICloudHubButtonCacheItem button, ICloudHubService cloudhubService)
        {
            UpdateButton(button, cloudhubService);
        }

        /// <summary>
        /// Conversion, cache removal and the removal message run as one queued action, so the
        /// message is sent only after the cache entry is removed.
        /// </summary>
        public void RemoveButton(ICloudHubButtonCacheItem button, ICloudHubService cloudhubService)
        {
            _queue.Enqueue(() =>
            {
                // A conversion that yields no ButtonState, including null, skips both the cache
                // and the pipe.
                if (!(button.ToSymButtonState(cloudhubService) is ButtonState buttonState))
                {
                    return;
                }

                Cache.RemoveButton(buttonState);
                PipeSender.SendButtonRemoval(buttonState);
            });
        }

        public void UpdateButton(ICloudHubButtonCacheItem button, ICloudHubService cloudhubService)
        {
            // A null button is dropped before anything is queued.
            if (button == null)
            {
                return;
            }

            _queue.Enqueue(() =>
            {
                if (!(button.ToSymButtonState(cloudhubService) is ButtonState buttonState))
                {
                    return;
                }

                // The cache is updated before the send, so a snapshot from SendInitialState taken
                // later includes this button.
                Cache.UpdateButton(buttonState);
                PipeSender.SendButtonUpdates(new List<ButtonState> { buttonState });
            });
        }

        public void AddButtons(IList<ICloudHubButtonCacheItem> buttons, ICloudHubService cloudhubService)
        {
            UpdateButtons(buttons, cloudhubService);
        }

        public void UpdateButtons(IList<ICloudHubButtonCacheItem> buttons, ICloudHubService cloudhubService)
        {
            // The lambda reads the list when the queued action runs, not when it is enqueued.
            _queue.Enqueue(() =>
            {
                // OfType drops conversions that give no ButtonState. For example, three buttons
                // where one converts to null give two states that are cached and sent; a list with
                // no convertible items still updates the cache and sends an empty update.
                var buttonStates = buttons.Select(b => b.ToSymButtonState(cloudhubService)).OfType<ButtonState>().ToList();
                Cache.UpdateButtons(buttonStates);
                PipeSender.SendButtonUpdates(buttonStates);
            });
        }

        public ISymphonyNamedPipeSender PipeSender => _pipeSender;

        public ISymphonyCache Cache { get; }
        
        /// <summary>
        /// Sends a full snapshot in a fixed order: product type, cached buttons, device lists,
        /// current device assignments, intercom auto-answer mode, intercom do-not-disturb flag and
        /// notification device. It runs on the caller's thread rather than through the queue, so
        /// Cache.Buttons is read as it stands at that moment.
        /// </summary>
        private void SendInitialState()
        {
            PipeSender.SendProductType(_productTypeService.CurrentProductType.ProductType);
            PipeSender.SendButtonUpdates(Cache.Buttons);
            PipeSender.SendAudioDevices(_audioDeviceManager.InputDevices, _audioDeviceManager.OutputDevices);
            PipeSender.SendDeviceChanged(new AudioDeviceChangedInfo
            {
                Microphone = _audioDeviceManager.Microphone,
                LeftHandset = _audioDeviceManager.LeftHandset,
                RightHandset = _audioDeviceManager.RightHandset,
                IntercomDefaultDevice = _audioDeviceManager.IntercomDefaultDevice,
                ShoutDownDefaultDevice = _audioDeviceManager.ShoutDownDefaultDevice,
                RingDownDefaultDevice = _audioDeviceManager.RingDownDefaultDevice,
                HootDefaultDevice = _audioDeviceManager.HootDefaultDevice,
                PbxDefaultDevice = _audioDeviceManager.PbxDefaultDevice,
                CloudDialToneDefaultDevice = _audioDeviceManager.CloudDialToneDefaultDevice
            });
            PipeSender.SendIntercomAutoAnswer(_intercomService.DynamicReceiveCallState);
            PipeSender.SendIntercomDoNotDisturb(_dndService.IntercomDndOn);
            PipeSender.SendNotificationDevice();
        }

        //ICloudhubListener implementation
        public void OnLogin()
        {
            // Login pushes the snapshot directly, without the queue.
            SendInitialState();
        }

        public void OnLogOff()
        {
            // The cache is cleared as a queued action, whereas the input-level loop below is
            // stopped immediately.
            _queue.Enqueue(() =>
            {
                Cache.Clear();
            });
            // Stops the input-level loop. The field is set to null so a later subscribe or
            // unsubscribe does not touch the disposed source.
            _icmInputLevelCancellationSrc?.Cancel();
            _icmInputLevelCancellationSrc?.Dispose();
            _icmInputLevelCancellationSrc = null;
        }

        // ISymphonyNamedPipeClient implementation
        public void NotifyMessage(Request request)
        {
            // Each request field is tested in turn, and the first one that holds an object of the
            // expected type is dispatched. A null field fails the type pattern and falls through,
            // so if several fields were set, only the earliest in this order would be handled.
            switch (request.InvokeButton)
            {
                case InvokeButton invokeButton:
                    _symphonyNamedPipeReceiver.InvokeButton(invokeButton);
                    return;
            }

            switch (request.StartIntercom)
            {
                case StartIntercom startIntercom:
                    _symphonyNamedPipeReceiver.StartIntercom(startIntercom);
                    return;
            }

            switch (request.StartGroupIntercom)
            {
                case StartGroupIntercom startIntercom:
                    _symphonyNamedPipeReceiver.StartGroupIntercom(startIntercom);
                    return;
            }

            switch (request.AddUsersToIntercom)
            {
                case AddUsersToIntercom addUsersToIntercom:
                    _symphonyNamedPipeReceiver.AddUsersToIntercom(addUsersToIntercom);
                    return;
            }

            switch (request.SubscribeIntercomUserState)
            {
                case SubscribeIntercomUserState subscribeCallUserCallState:
                    _symphonyNamedPipeReceiver.SubscribeIntercomUserState(subscribeCallUserCallState);
                    return;
            }

            switch (request.SetButtonVolume)
            {
                case SetButtonVolume setButtonVolumeRequest:
                    _symphonyNamedPipeReceiver.SetButtonVolume(setButtonVolumeRequest);
                    return;
            }

            switch (request.SetButtonIsMuted)
            {
                case SetButtonIsMuted setButtonIsMutedRequest:
                    _symphonyNamedPipeReceiver.SetButtonIsMuted(setButtonIsMutedRequest);
                    return;
            }

            // Show and hide pass the sender so the receiver can reply over the pipe; the request
            // object itself is not used.
            switch (request.ShowWindow)
            {
                case ShowWindow showWindowRequest:
                    _symphonyNamedPipeReceiver.ShowWindow(PipeSender);
                    return;
            }

            switch (request.HideWindow)
            {
                case HideWindow hideWindowRequest:
                    _symphonyNamedPipeReceiver.HideWindow(PipeSender);
                    return;
            }

            switch (request.SetIntercomAudioDevice)
            {
                case SetIntercomAudioDevice setAudioDeviceRequest:
                    _symphonyNamedPipeReceiver.SetIntercomAudioDevice(setAudioDeviceRequest);
                    return;
            }

            switch (request.SetIntercomAutoAnswer)
            {
                case SetIntercomAutoAnswer intercomSetAutoAnswerRequest:
                    _symphonyNamedPipeReceiver.SetIntercomAutoAnswer(intercomSetAutoAnswerRequest);
                    return;
            }

            switch (request.SetIntercomDoNotDisturb)
            {
                case SetIntercomDoNotDisturb intercomSetDndRequest:
                _symphonyNamedPipeReceiver.SetIntercomDoNotDisturb(intercomSetDndRequest);
                return;
            }

            switch (request.RefreshAudioDevices)
            {
                case RefreshAudioDevices refreshAudioDevices:
                    // The sender is passed so the receiver can send the refreshed device lists
                    // back.
                    _symphonyNamedPipeReceiver.RefreshAudioDevices(refreshAudioDevices, PipeSender);
                    return;
            }

            switch (request.SetUserJwt)
            {
                case SetUserJwt setUserJwt:
                    _symphonyNamedPipeReceiver.SetUserJwt(setUserJwt);
                    return;
            }

            switch (request.QueryDynamicIntercomUsers)
            {
                case QueryDynamicIntercomUsers queryDynamicIntercomUsers:
                    // Queries take the sender so their results go back to the client.
                    _symphonyNamedPipeReceiver.QueryIntercomUsers(queryDynamicIntercomUsers, PipeSender);
                    return;
            }

            switch (request.QueryIntercomUserStates)
            {
                case QueryIntercomUserStates queryIntercomUserStates:
                    _symphonyNamedPipeReceiver.QueryIntercomUserStates(queryIntercomUserStates, PipeSender);
                    return;
            }
            switch (request.LoginAction)
            {
                case LoginAction loginActionRequest:
                    _symphonyNamedPipeReceiver.InvokeLoginAction(loginActionRequest);
                    return;
            }

            switch (request.TestIntercomAudioOutput)
            {
                case TestIntercomAudioOutput testIntercomAudioOutput:
                    _symphonyNamedPipeReceiver.TestIntercomAudioOutput();
                    return;
            }

            switch (request.SubscribeIntercomInputLevel)
            {
                case SubscribeIntercomInputLevel subscribeIntercomInputLevel:
                    // The loop is started without awaiting. It runs synchronously up to its first
                    // delay, then NotifyMessage returns while the loop continues.
                    SendIntercomInputLevel();
                    return;
            }
            switch (request.UnsubscribeIntercomInputLevel)
            {
                case UnsubscribeIntercomInputLevel unsubscribeIntercomInputLevel:
                    // Cancelling wakes the loop's pending delay with TaskCanceledException, which
                    // ends it. Clearing the field means the next subscribe starts from a fresh
                    // source.
                    _icmInputLevelCancellationSrc?.Cancel();
                    _icmInputLevelCancellationSrc?.Dispose();
                    _icmInputLevelCancellationSrc = null;
                    return;
            }

            switch(request.SetNotificationDevice)
            {
                case SetNotificationDevice setNotificationDevice:
                    _symphonyNamedPipeReceiver.SetNotificationDevice(setNotificationDevice);
                    return;
            }


            // Reached only when no field above matched, for example for an empty request or a
            // message case not handled here.
            _logService.Error($"Unknown request received. message={request.MessageCase}");
        }

        public void NotifyStop()
        {
            _logService.Info($"Symphony Named Pipe Stopped. pipe={Cache.PipeName}");
        }

        public void NotifyError(Exception ex)
        {
            _logService.Error(ex, $"Symphony Named Pipe Error. pipe={Cache.PipeName}");
        }

        /// <summary>
        /// Resets the sender, then starts the server again without awaiting, so a new client can
        /// connect; NotifyConnected then resends the full snapshot.
        /// </summary>
        public void NotifyDisconnected()
        {
            _logService.Info($"Symphony Named Pipe Disconnected. pipe={Cache.PipeName}");
            _pipeSender.Reset();
            Initialize();
        }

        public void NotifyConnected()
        {
            _logService.Info($"Symphony Named Pipe Connected. pipe={Cache.PipeName}");

            // A login in progress is reported before the snapshot, so a newly connected client
            // sees it first.
            if (Cache.LoginStateContext != null)
            {
                PipeSender.SendLoginProcess(Cache.LoginStateContext);
            }

            SendInitialState();
        }

        private void OnIntercomUserStatusUpdate(object sender, StatusChangedEventArgs e)
        {
            PipeSender.SendIntercomUserStatus(e.DynamicIntercomUser);
        }

        /// <summary>
        /// The new receive-call mode is forwarded as the intercom auto-answer setting.
        /// </summary>
        public void AutoUpdateToggled(DrameNix.Common.DialPadState.Models.ReceiveCallMode receiveCallMode)
        {
            PipeSender.SendIntercomAutoAnswer(receiveCallMode);
        }

        private void OnAudioDevicesRefreshed(System.Collections.ObjectModel.ObservableCollection<IWindowAudioDeviceAdapter> InputDevices, System.Collections.ObjectModel.ObservableCollection<IWindowAudioDeviceAdapter> OutputDevices)
        {
            PipeSender.SendAudioDevices(InputDevices, OutputDevices);
        }

        private void OnDeviceChanged(AudioDeviceChangedInfo info)
        {
            PipeSender.SendDeviceChanged(info);
            // A device change also resends the notification device along with the new assignments.
            PipeSender.SendNotificationDevice();
        }

        private void OnIntercomDoNotDisturbToggled(bool doNotDisturb)
        {
            PipeSender.SendIntercomDoNotDisturb(doNotDisturb);
        }

        /// <summary>
        /// Sends the intercom input level about every 200 ms until its token source is cancelled.
        /// Each pass cancels and disposes the previous source and creates a new one. A second
        /// subscribe does the same, so the older loop's pending delay is cancelled, that loop
        /// exits, and one loop keeps running.
        /// </summary>
        private async Task SendIntercomInputLevel()
        {
            while (true)
            {
                _icmInputLevelCancellationSrc?.Cancel();
                _icmInputLevelCancellationSrc?.Dispose();
                _icmInputLevelCancellationSrc = new CancellationTokenSource();

                // We need to use a local variable here and not rely on the member variable because
                // there is the possibility that _icmInputLevelCancellationSrc will get
                // replaced while this method is blocked with a new token source
                var localTokenSource = _icmInputLevelCancellationSrc;

                try
                {
                    if (localTokenSource.IsCancellationRequested)
                    {
                        break;
                    }

                    _pipeSender.SendIntercomAudioInputLevel();
                    // The delay observes the local token, so a cancel from OnLogOff, from an
                    // unsubscribe or from a newer loop interrupts it.
                    await _taskFactory.Delay(TimeSpan.FromMilliseconds(200), localTokenSource.Token);
                }
                catch (TaskCanceledException tce)
                {
                    // Only a cancellation of this pass's own source ends the loop; any other
                    // TaskCanceledException is logged, and the loop continues with a new source.
                    if (localTokenSource.IsCancellationRequested)
                    {
                        _logService.Debug($"{nameof(SymphonyIntegrationManager)}.{nameof(SendIntercomInputLevel)} has been cancelled by user.");
                        break;
                    }
                    else
                    {
                        _logService.Error(tce, $"{nameof(SymphonyIntegrationManager)}.{nameof(SendIntercomInputLevel)} caught an aggregate exception - ignoring: {tce}");
                    }
                }
            }
        }
    }
}
