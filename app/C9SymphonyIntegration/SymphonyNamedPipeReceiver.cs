/*
 * Applies requests received from Symphony to local state: button invokes, volume and mute,
 * intercom calls and user-state subscriptions, audio device choices, window visibility,
 * do-not-disturb, login actions and the stored token. Each public method handles one protocol
 * message. Methods that must answer receive an ISymphonyNamedPipeSender and reply through it.
 * Buttons are found by matching C9RefNum against the button store, and users are found by loading
 * the dynamic intercom user list and then resolving usernames or emails against it. Window and
 * login changes are posted to the dispatcher, and audio device changes are persisted by saving the
 * audio profile store.
 */
using C9CallTypes.Composite.Contracts;
using C9CallTypes.Intercom.Contracts;
using C9CallTypes.Intercom.Contracts.Services;
using C9CallTypes.Intercom.Contracts.Services.UserService;
using C9CallTypes.Intercom.Services.UserService;
using C9Logging.Contracts;
using C9LocalController.Protocol;
using MineTra.Contracts;
using DrameNix.Common;
using DrameNix.Common.Authentication;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.Models;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.ProductType;
using DrameNix.Common.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AudioDeviceTarget = MineTra.Contracts.AudioDeviceTarget;
using Protocol = C9LocalController.Protocol;
using InvokeMode = C9LocalController.Protocol.InvokeMode;

namespace C9SymphonyIntegration
{
    public class SymphonyNamedPipeReceiver : ISymphonyNamedPipeReceiver
    {
        private readonly ILogService _logService;
        private readonly IDispatcherProvider _dispatcherProvider;
        private readonly IButtonStore _buttonStore;
        private readonly IAudioDeviceManager _audioDeviceManager;
        private readonly IDynamicIntercomUserService _dynamicIntercomUserService;
        private readonly IIntercomService _intercomService;
        private readonly IDndService _dndService;
        private readonly ISymphonyCache _symphonyCache;
        private readonly IShellVisibilityService _shellVisibilityService;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly ILoginHelper _loginHelper;
        private readonly IAudioControl _audioControl;
        private readonly ITraderProductTypeService _productTypeService;

        /// <summary>
        /// Assigned from outside rather than through the constructor. SubscribeIntercomUserState
        /// and QueryIntercomUserStates dereference it without a null check, so it must be set
        /// before those messages arrive.
        /// </summary>
        public IntercomStatusTracker IntercomStatusTracker { get; set; }

        public SymphonyNamedPipeReceiver(
            ILogService logService,
            IDispatcherProvider dispatcherProvider,
            IButtonStore buttonStore,
            IAudioDeviceManager audioDeviceManager,
            IDynamicIntercomUserService dynamicIntercomUserService,
            IIntercomService intercomService,
            IDndService dndService,
            ISymphonyCache symphonyCache,
            IShellVisibilityService shellVisibilityService,
            IUserPreferenceCacheService userPreferenceCacheService,
            ILoginHelper loginHelper,
            IAudioControl audioControl,
            ITraderProductTypeService productTypeService
        )
        {
            _logService = logService;
            _dispatcherProvider = dispatcherProvider;
            _buttonStore = buttonStore;
            _audioDeviceManager = audioDeviceManager;
            _dynamicIntercomUserService = dynamicIntercomUserService;
            _intercomService = intercomService;
            _dndService = dndService;
            _symphonyCache = symphonyCache;
            _shellVisibilityService = shellVisibilityService;
            _userPreferenceCacheService = userPreferenceCacheService;
            _loginHelper = loginHelper;
            _audioControl = audioControl;
            _productTypeService = productTypeService;
        }

        /// <summary>
        /// Uses the first button whose C9RefNum equals the requested number. The composite check
        /// runs first, so a button implementing both invokable interfaces takes the hoot path, and
        /// it is always invoked with Hoot whatever InvokeMode the message carries. A found button
        /// of neither kind falls through to the final warning.
        /// </summary>
        public void InvokeButton(InvokeButton invokeButton)
        {
            var button = _buttonStore.Buttons.FirstOrDefault(b => b.C9RefNum == invokeButton.C9RefNumber);
            if (button != null)
            {
                if (button is ISymphonyRemoteInvokable<CompositeInvokeMode> shoutdownHoot)
                {
                    _logService.Debug($"Invoking shoutdown/hoot {button.C9RefNum}");
                    shoutdownHoot.SymphonyInvoke(CompositeInvokeMode.Hoot);
                    return;
                }

                if (button is ISymphonyRemoteInvokable<IntercomInvokeMode> intercom)
                {
                    _logService.Debug($"Invoking intercom {button.C9RefNum} - {invokeButton.InvokeMode}");
                    // The protocol mode is translated by ToIntercomInvokeMode, so an unrecognised
                    // value becomes Shout.
                    intercom.SymphonyInvoke(ToIntercomInvokeMode(invokeButton.InvokeMode));
                    return;
                }
            }
            else
            {
                _logService.Warn($"No button with C9RefNum {invokeButton.C9RefNumber} found in button store");
                return;
            }

            _logService.Warn($"Button for {invokeButton.C9RefNumber} could not be activated");
        }

        /// <summary>
        /// Unlike StartGroupIntercom, the callee is built directly from the message's name fields
        /// and is not looked up in the loaded user list. The method returns without waiting for the
        /// call to finish.
        /// </summary>
        public void StartIntercom(StartIntercom startIntercom)
        {
            var intercomUserToCall = new List<IDynamicIntercomUser>
            {
                new DynamicIntercomUser
                {
                    UserName = startIntercom.IntercomUser.UserName,
                    FirstName = startIntercom.IntercomUser.FirstName,
                    LastName = startIntercom.IntercomUser.LastName,
                }
            };

            _dynamicIntercomUserService.OnGroupDynamicIntercomCall(
                intercomUserToCall,
                InvokeSource.Symphony,
                startIntercom.Note,
                AudioDeviceTarget.None
            );
        }

        /// <summary>
        /// Awaits GetDynamicIntercomUsers first so that the username lookup runs against a loaded
        /// list. ConfigureAwait(true) resumes on the captured context, so callers continue there as
        /// well. ToList fixes the result so later enumeration does not repeat the lookup.
        /// </summary>
        private async Task<List<IDynamicIntercomUser>> GetUsersFromUsernames(List<string> usernames)
        {
            await _dynamicIntercomUserService.GetDynamicIntercomUsers().ConfigureAwait(true);
            return _dynamicIntercomUserService.GetUsersFromUsernames(usernames).ToList();
        }

        /// <summary>
        /// Each list is resolved with its own GetUsersFromUsernames call, so the user list is
        /// loaded twice. Subscriptions are applied before unsubscriptions. Because the method is
        /// async void, the sender gets no task back and this returns at the first await.
        /// </summary>
        public async void SubscribeIntercomUserState(SubscribeIntercomUserState subscribeIntercomUserState)
        {
            var subscribeUsernames = subscribeIntercomUserState.Subscribe.Select(user => user.UserName).ToList();
            var subscribeUsers = await GetUsersFromUsernames(subscribeUsernames).ConfigureAwait(true);
            IntercomStatusTracker.Subscribe(subscribeUsers);

            var unsubscribeUsernames = subscribeIntercomUserState.Unsubscribe.Select(user => user.UserName).ToList();
            var unsubscribeUsers = await GetUsersFromUsernames(unsubscribeUsernames).ConfigureAwait(true);
            IntercomStatusTracker.Unsubscribe(unsubscribeUsers);
        }

        /// <summary>
        /// The volume is passed to the button unchanged; this method does no range checking.
        /// </summary>
        public void SetButtonVolume(SetButtonVolume setButtonVolume)
        {
            var button = _buttonStore.Buttons.FirstOrDefault(b => b.C9RefNum == setButtonVolume.C9RefNumber);
            if (button == null)
            {
                _logService.Warn($"No button with C9RefNum {setButtonVolume.C9RefNumber} found in button store");
                return;
            }

            button.SetVolume(setButtonVolume.Volume);
        }

        /// <summary>
        /// Only a found button is changed, and a missing one is logged.
        /// </summary>
        public void SetButtonIsMuted(SetButtonIsMuted setButtonIsMuted)
        {
            var button = _buttonStore.Buttons.FirstOrDefault(b => b.C9RefNum == setButtonIsMuted.C9RefNumber);
            if (button == null)
            {
                _logService.Warn($"No button with C9RefNum {setButtonIsMuted.C9RefNumber} found in button store");
                return;
            }

            // The toggle runs only when the states differ, which makes the message idempotent. For
            // example, requesting muted for a button that is already muted leaves it muted, where
            // an unconditional toggle would unmute it.
            if (button.IsMuted != setButtonIsMuted.IsMuted)
            {
                button.ToggleMuteCommand.Execute(null);
            }
        }

        /// <summary>
        /// Maps the message target to one of three audio items; any other target leaves target null
        /// and logs an error instead. The device label and id are wrapped in a
        /// WindowAudioDeviceAdapter, placed on Input or Output according to IsInput, and then the
        /// profile store is saved so the choice persists.
        /// </summary>
        public void SetIntercomAudioDevice(SetIntercomAudioDevice setIntercomAudioDevice)
        {
            IAudioItem target = null;
            switch (setIntercomAudioDevice.Target)
            {
                // Protocol.AudioDeviceTarget is the message enum, while the unqualified
                // AudioDeviceTarget in this file is the alias to MineTra.Contracts; the two use
                // different member names, such as Mic and Microphone.
                case Protocol.AudioDeviceTarget.Mic:
                    target = _audioDeviceManager.Microphone;
                    break;
                case Protocol.AudioDeviceTarget.LeftHandset:
                    target = _audioDeviceManager.LeftHandset;
                    break;
                case Protocol.AudioDeviceTarget.RightHandset:
                    target = _audioDeviceManager.RightHandset;
                    break;
            }

            if (target != null)
            {
                var adapter = new WindowAudioDeviceAdapter(
                    setIntercomAudioDevice.Device.Label,
                    setIntercomAudioDevice.Device.Id,
                    true
                );
                if (setIntercomAudioDevice.IsInput)
                {
                    target.Input = adapter;
                }
                else
                {
                    target.Output = adapter;
                }

                _audioDeviceManager.AudioProfileService.AudioProfileStore.Save();
            }
            else
            {
                _logService.Error($"Unable to set Intercom audio device, invalid target={setIntercomAudioDevice.Target}");
            }
        }

        /// <summary>
        /// When the product type disallows showing the window, nothing is shown and no window state
        /// is sent back. Otherwise the visibility change and the reply are queued with BeginInvoke,
        /// so the shell is touched on the dispatcher thread, this method returns at once, and the
        /// reply follows the change.
        /// </summary>
        public void ShowWindow(ISymphonyNamedPipeSender symphonyNamedPipeSender)
        {
            if (!_productTypeService.CurrentProductType.AllowShowWindow)
            {
                return;
            }

            _dispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
            {
                _shellVisibilityService.SetRootShellVisibility(true);
                symphonyNamedPipeSender.SendWindowState(true);
            }));
        }

        /// <summary>
        /// Unlike ShowWindow, no product type check applies, so hiding is always queued.
        /// </summary>
        public void HideWindow(ISymphonyNamedPipeSender symphonyNamedPipeSender)
        {
            _dispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
            {
                _shellVisibilityService.SetRootShellVisibility(false);
                symphonyNamedPipeSender.SendWindowState(false);
            }));
        }

        public void SetIntercomAutoAnswer(SetIntercomAutoAnswer setIntercomAutoAnswer)
        {
            // AutoAnswer false maps to Ring whatever HalfDuplex says; half duplex answers on the
            // speaker only (AutoSpeaker), full duplex mic and speaker (AutoAnswer).
            var autoAnswerMode = setIntercomAutoAnswer.AutoAnswer
                ? (setIntercomAutoAnswer.HalfDuplex ? ReceiveCallMode.AutoSpeaker : ReceiveCallMode.AutoAnswer)
                : ReceiveCallMode.Ring;
            _intercomService.OnSetDynamicIntercomAutoAnswer(autoAnswerMode);
        }

        /// <summary>
        /// Devices are refreshed before the lists are read, so the reply carries the current set.
        /// Listeners are notified only after the reply has been sent.
        /// </summary>
        public void RefreshAudioDevices(RefreshAudioDevices refreshAudioDevices, ISymphonyNamedPipeSender symphonyNamedPipeSender)
        {
            _audioDeviceManager.RefreshAudioDevices();
            symphonyNamedPipeSender.SendAudioDevices(_audioDeviceManager.InputDevices, _audioDeviceManager.OutputDevices);
            _audioDeviceManager.NotifyDeviceChanged();
        }

        /// <summary>
        /// As with mute, the toggle runs only on a mismatch, so repeating the same request changes
        /// nothing.
        /// </summary>
        public void SetIntercomDoNotDisturb(SetIntercomDoNotDisturb setIntercomDoNotDisturb)
        {
            if (_dndService.IntercomDndOn != setIntercomDoNotDisturb.DoNotDisturb)
            {
                _dndService.ToggleIntercomDnd();
            }
        }

        /// <summary>
        /// The token is stored as received; nothing here validates or decodes it.
        /// </summary>
        public void SetUserJwt(SetUserJwt setUserJwt)
        {
            _symphonyCache.SymphonyToken = setUserJwt.Token;
        }

        /// <summary>
        /// Usernames are resolved against the freshly loaded user list before the call starts. As
        /// with the other async void handlers, the pipe caller does not wait for completion.
        /// </summary>
        public async void StartGroupIntercom(StartGroupIntercom startGroupIntercom)
        {
            var usernames = startGroupIntercom.IntercomUsers.Select(user => user.UserName).ToList();
            var users = await GetUsersFromUsernames(usernames).ConfigureAwait(true);

            // Start the intercom call
            await _dynamicIntercomUserService.OnGroupDynamicIntercomCall(
                users,
                InvokeSource.Symphony,
                startGroupIntercom.Note,
                AudioDeviceTarget.None
            );
        }

        /// <summary>
        /// C9Ref is passed through to identify the intercom that the resolved users join.
        /// </summary>
        public async void AddUsersToIntercom(AddUsersToIntercom addUsersToIntercom)
        {
            var usernames = addUsersToIntercom.IntercomUsers.Select(user => user.UserName).ToList();
            var users = await GetUsersFromUsernames(usernames).ConfigureAwait(true);

            // Add users
            await _dynamicIntercomUserService.OnAddUsersToIntercom(
                users,
                addUsersToIntercom.C9Ref,
                addUsersToIntercom.Note
            );
        }

        /// <summary>
        /// Emails are lowercased with the invariant culture before lookup, so "ABC" and "abc" match
        /// the same entry regardless of machine culture. The status code is read after the lookup
        /// and returned together with QueryId, so the requester can pair the reply with its query.
        /// </summary>
        public async void QueryIntercomUsers(QueryDynamicIntercomUsers requestQueryDynamicIntercomUsers, ISymphonyNamedPipeSender symphonyNamedPipeSender)
        {
            await _dynamicIntercomUserService.GetDynamicIntercomUsers().ConfigureAwait(true);
            var userEmails = requestQueryDynamicIntercomUsers.IntercomUserRequests.Select(i => i.EmailAddress.ToLower(System.Globalization.CultureInfo.InvariantCulture)).ToList();
            var users = _dynamicIntercomUserService.GetDynamicIntercomUsersByEmail(userEmails);
            var statusCode = _dynamicIntercomUserService.GetDynamicIntercomRequestStatusCode();
            symphonyNamedPipeSender.QueryDynamicIntercomUsersReply(requestQueryDynamicIntercomUsers.QueryId, users, statusCode);
        }

        /// <summary>
        /// Statuses are assigned before the reply so that it carries current states. Afterwards
        /// each resolved user is pushed into the tracker, so an IntercomStatusTracker must already
        /// be assigned.
        /// </summary>
        public async void QueryIntercomUserStates(QueryIntercomUserStates requestQueryIntercomUserStates, ISymphonyNamedPipeSender symphonyNamedPipeSender)
        {
            var usernames = requestQueryIntercomUserStates.Users.Select(user => user.UserName).ToList();
            var users = await GetUsersFromUsernames(usernames).ConfigureAwait(true);

            await _dynamicIntercomUserService.AssignUserStatuses(users);

            symphonyNamedPipeSender.QueryIntercomUserStatesReply(requestQueryIntercomUserStates.QueryId, users);

            foreach (var user in users)
            {
                IntercomStatusTracker.UpdateUser(user);
            }
        }

        /// <summary>
        /// Only the first set flag is acted on, checked in the order Login, Logout, Cancel,
        /// Relogin; if all flags are false, nothing happens. Login and Cancel run only when their
        /// commands can execute, while Logoff and Relogin are called unconditionally. Everything
        /// runs on the dispatcher thread.
        /// </summary>
        public void InvokeLoginAction(LoginAction requestLoginAction)
        {
            _dispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (requestLoginAction.Login)
                {
                    if (_loginHelper.LoginCommand.CanExecute())
                    {
                        _loginHelper.LoginCommand.Execute();
                    }
                }
                else if (requestLoginAction.Logout)
                {
                    _loginHelper.Logoff();
                }
                else if (requestLoginAction.Cancel)
                {
                    if (_loginHelper.CancelCommand.CanExecute())
                    {
                        _loginHelper.CancelCommand.Execute();
                    }
                }
                else if (requestLoginAction.Relogin)
                {
                    _loginHelper.Relogin();
                }
            }));
        }

        /// <summary>
        /// Plays a clip on the item matching the intercom default device. None, or any other value,
        /// leaves audioItem null, so nothing plays.
        /// </summary>
        public void TestIntercomAudioOutput()
        {
            IAudioItem audioItem = null;
            switch (_audioDeviceManager.IntercomDefaultDevice)
            {
                case AudioDeviceTarget.Microphone:
                    audioItem = _audioDeviceManager.Microphone;
                    break;
                case AudioDeviceTarget.LeftHandset:
                    audioItem = _audioDeviceManager.LeftHandset;
                    break;
                case AudioDeviceTarget.RightHandset:
                    audioItem = _audioDeviceManager.RightHandset;
                    break;
            }

            if (audioItem != null)
            {
                _audioControl.PlayAudioClip(audioItem.EngineDeviceType);
            }
        }

        /// <summary>
        /// Chooses which audio item receives the notification output. If no notification target is
        /// set, or it equals the intercom default, a different item is picked: Microphone when the
        /// intercom default is LeftHandset, otherwise LeftHandset. For example, with an intercom
        /// default of Microphone and a notification target of None, the result is LeftHandset. Any
        /// other current target keeps its own item.
        /// </summary>
        public void SetNotificationDevice(SetNotificationDevice notificationDevice)
        {
            var currentTarget = _audioDeviceManager.NotificationDevice;
            var intercomDefault = _audioDeviceManager.GetTargetDevice(CallType.Intercom);
            var useHandset = intercomDefault == AudioDeviceTarget.LeftHandset;
            IAudioItem currentNotificationDevice = null;
            if (currentTarget == AudioDeviceTarget.None || currentTarget == intercomDefault)
            {
                currentNotificationDevice = useHandset ? _audioDeviceManager.Microphone : _audioDeviceManager.LeftHandset;
                currentTarget = useHandset ? AudioDeviceTarget.Microphone : AudioDeviceTarget.LeftHandset;
            }
            else
            {
                switch (currentTarget)
                {
                    case AudioDeviceTarget.Microphone:
                        currentNotificationDevice = _audioDeviceManager.Microphone;
                        break;
                    case AudioDeviceTarget.LeftHandset:
                        currentNotificationDevice = _audioDeviceManager.LeftHandset;
                        break;
                    case AudioDeviceTarget.RightHandset:
                        currentNotificationDevice = _audioDeviceManager.RightHandset;
                        break;
                }
            }

            if (currentNotificationDevice != null)
            {
                // Only Output is replaced, because notifications are played rather than recorded.
                currentNotificationDevice.Output = new WindowAudioDeviceAdapter(notificationDevice.Device.Label, notificationDevice.Device.Id, true);

                // The target enum and the selected item are updated together so they stay
                // consistent. Saving the store then persists the choice.
                _audioDeviceManager.NotificationDevice = currentTarget;
                _audioDeviceManager.SelectedNotificationDevice = currentNotificationDevice;
                _audioDeviceManager.AudioProfileService.AudioProfileStore.Save();
            }
        }

        /// <summary>
        /// Shei maps to LastAddressed and Shan maps to LastUnanswered. Every other value, including
        /// any added later to the protocol enum, becomes Shout.
        /// </summary>
        private IntercomInvokeMode ToIntercomInvokeMode(InvokeMode invokeMode)
        {
            switch (invokeMode)
            {
                case InvokeMode.Shei:
                    return IntercomInvokeMode.LastAddressed;

                case InvokeMode.Shan:
                    return IntercomInvokeMode.LastUnanswered;
                
                default:
                    return IntercomInvokeMode.Shout;
            }
        }
    }
}
