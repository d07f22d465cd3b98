/*
 * Drives the PBX phone lifecycle: it resolves its collaborators on first use, loads configuration
 * in a fixed sequence, registers extensions in a retry loop, and unloads on stop. RegisterState
 * moves from UnRegistered to UnRegisteredLoadedConfig after loading, then to Registering during
 * each attempt, and to OnLine on success; StopPbx steps it back down. RegistrationTooltip and
 * PbxStepResultLevel change at each step so bound views can show progress, and failures are
 * published as PbxRegistrationComplete events. StartPbxAsync must run first, because it resolves
 * the services the other methods use. Loading, the retry loop and StopPbx share one
 * CancellationTokenSource, which is replaced on each start from an unregistered state.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using C9CallTypes.Pbx.ActivityRecord;
using C9CallTypes.Pbx.Contracts.Services.CallManager;
using C9CallTypes.Pbx.Contracts.Services.ExtensionServices;
using C9CallTypes.Pbx.Contracts.Services.PbxServices;
using C9CallTypes.Pbx.Contracts.Services.SipServices;
using C9CallTypes.Pbx.Events;
using C9CallTypes.Pbx.Services.ExtensionServices.Models;
using C9CallTypes.Pbx.Services.SipServices;
using C9ButtonBoard.Contracts.Common;
using C9Logging.Contracts;
using MineTra.Components.Gateway;
using DalbeDex.Common.Components.Services.DialPlanServices;
using DrameNix.Common.Components.UserPreferences;
using Prism.Events;
using DalbeDex.Common.Components.Services.DirectoryServices;
using DrameNix.Common.Components.Extension;
using DrameNix.Common.DispatcherProvider;
using Prism.Ioc;
using Prism.Mvvm;
using DrameNix.Common.Concurrency;

namespace C9CallTypes.Pbx.Services.PbxServices
{
    public class PbxStartManager : BindableBase, IPbxStartManager
    {
        private readonly ILogService _logService;
        private readonly IContainerProvider _containerProvider;
        private readonly IDispatcherProvider _dispatcherProvider;
        private readonly IEventAggregator _eventAggregator;
        private readonly IIdleClock _idleClock;
        private readonly ITaskFactory _taskFactory;
        private readonly IPbxErrorService _pbxErrorService;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly IExtensionInfoCacheService _extensionInfoCacheService;
        private readonly IUserInfoCacheService _userInfoCacheService;
        private IButtonBoardManager _buttonBoardManager;
        private CancellationTokenSource _cancellationTokenSource;
        private IContactsRepository _contactsRepository;
        private IExtensionService _extensionsService;
        private IProcessorManager _processorManager;
        private PbxRegisterState _registerState;
        private IDialPlanService _dialPlanService;
        private ICallStore _callStore;
        private bool _resolved;
        /// <summary>
        /// Stops the failure event from being published on every retry: it is set after the first
        /// failure notice and cleared only when registration succeeds.
        /// </summary>
        private bool _registrationFailedErrorHasSent;
        private ISipConfigSettings _sipConfigSettings;
        private ISipService _sipService;
        private ICallManager _callManager;
        private bool _isLoading;
        private string _registrationTooltip;
        /// <summary>
        /// Used by both the retry-loop failure notice and the post-registration drop notice, so
        /// both report the same text.
        /// </summary>
        private static readonly string registerFailureMessage =  @"Registration of extension(s) failed."; 
        private PbxStepResultLevel _pbxStepResultLevel;
        private IPbxRecordingService _pbxRecordingService;
        private ILineAttributeService _lineAttributeService;
        private IPbxDeviceValidator _pbxDeviceValidator;
        private IAesUtilities _aesUtilities;
        /// <summary>
        /// True in every state except OnLine, because the RegisterState setter derives it.
        /// </summary>
        public bool IsLoading
        {
            get => _isLoading;
            set => SetProperty(ref _isLoading, value);
        }

        public PbxStartManager(ILogService logService,
            IIdleClock idleClock,
            IDispatcherProvider dispatcherProvider,
            IContainerProvider containerProvider,
            IUserPreferenceCacheService userPreferenceCacheService,
            IEventAggregator eventAggregator,
            ITaskFactory taskFactory,
            IPbxErrorService pbxErrorService,
            IExtensionInfoCacheService extensionInfoCacheService,
            IUserInfoCacheService userInfoCacheService)
        {
            _logService = logService;
            _idleClock = idleClock;
            _dispatcherProvider = dispatcherProvider;
            _containerProvider = containerProvider;
            _userPreferenceCacheService = userPreferenceCacheService;
            _eventAggregator = eventAggregator;
            _taskFactory = taskFactory;
            // Starts in a neutral, disconnected display before any StartPbxAsync call.
            PbxStepResultLevel = PbxStepResultLevel.Unknown;
            RegistrationTooltip = "Disconnected";
            _pbxErrorService = pbxErrorService;
            _extensionInfoCacheService = extensionInfoCacheService;
            _userInfoCacheService = userInfoCacheService;
        }

        /// <summary>
        /// Unregisters only when online. _processorManager is null-checked because TryResolve never
        /// runs if the PBX was never started.
        /// </summary>
        public void OnApplicationShutDown()
        {
            if(RegisterState == PbxRegisterState.OnLine)
                _extensionsService.UnRegister(true);
            _processorManager?.CAbtoPhoneClass?.Dispose();
        }

        public PbxRegisterState RegisterState
        {
            get => _registerState;
            // The field is assigned before SetProperty, so SetProperty sees no change and does not
            // raise; the explicit RaisePropertyChanged below is what notifies bindings.
            set
            {
                _registerState = value;
                SetProperty(ref _registerState, value);
                IsLoading = value != PbxRegisterState.OnLine;
                RaisePropertyChanged(nameof(RegisterState));
            }
        }
        public string RegistrationTooltip
        {
            get => _registrationTooltip;
            // Uses the same assign-then-raise pattern as RegisterState, so the notification comes
            // from the explicit RaisePropertyChanged call.
            set
            {
                _registrationTooltip = value;
                SetProperty(ref _registrationTooltip, value);
                RaisePropertyChanged(nameof(RegistrationTooltip));
            }
        }

        public PbxStepResultLevel PbxStepResultLevel
        {
            get => _pbxStepResultLevel;
            set
            {
                _pbxStepResultLevel = value;
                SetProperty(ref _pbxStepResultLevel, value);
                RaisePropertyChanged(nameof(PbxStepResultLevel));
            }
        }

        /// <summary>
        /// Runs the setup steps in order and sets the tooltip before each one, so if a step throws,
        /// StartPbxAsync can quote the tooltip to name the failing step. Returns false when
        /// cancellation was already requested or when line attribute setup reports false; the
        /// remaining steps are then skipped.
        /// </summary>
        private async Task<bool> LoadedConfigurations(CancellationTokenSource tokenSource)
        {
            // Checks the shared field rather than the parameter; StartPbxAsync passes that same
            // instance.
            if (_cancellationTokenSource.IsCancellationRequested)
                return false;
            RegistrationTooltip = "Loading SIP settings...";

            _sipConfigSettings.Setup(_aesUtilities);

            RegistrationTooltip = $"Loading line attributes from preferences...";
            _extensionsService.Setup();

            RegistrationTooltip = $"Loading available domains & extensions...";
            if (!await _lineAttributeService.Setup(tokenSource))
                return false;

            RegistrationTooltip = "Communicating with Button Board...";
            // Must come after _extensionsService.Setup, because the button board receives a list
            // of UserExtensions copied at this moment, along with the contacts.
            _buttonBoardManager.Setup(_contactsRepository.Contacts.ToList(), _extensionsService.UserExtensions.ToList());

            RegistrationTooltip = "Launching processor manager...";
            _processorManager.Setup();

            RegistrationTooltip = $"Registering with SIP services...";
            _sipService.Setup();

            RegistrationTooltip = $"Starting up devices...";
            _pbxDeviceValidator.Setup();

            RegistrationTooltip = $"Starting up recording services...";
            _pbxRecordingService.Setup();

            RegistrationTooltip = "Setting up dial plan...";
            _dialPlanService.Setup();
            
            RegistrationTooltip = "Setting up call store...";
            _callStore.Setup();

            return true;
        }

        /// <summary>
        /// Subscribed only after a successful registration, so a later false notification means the
        /// registration dropped. The handler runs on the dispatcher thread. It publishes the
        /// failure and marks the error as sent so the retry loop stays quiet. It then stops without
        /// teardown, keeping configuration loaded, and restarts, which goes straight to
        /// registering. StartPbxAsync is not awaited here.
        /// </summary>
        private void OnRegistrationNotified(bool isSuccessful)
        {
            if(!isSuccessful)
            _dispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
            {
                _eventAggregator.GetEvent<PbxRegistrationComplete>().Publish(new RegistrationStatusInfo
                {
                    RegistrationStatusLevel = RegistrationStatusLevel.Failed,
                    Message = registerFailureMessage
                });
                _registrationFailedErrorHasSent = true;
                StopPbx(false);
                StartPbxAsync();
            }));
        }

        /// <summary>
        /// Loads configuration only from UnRegistered, then always calls StartRegister, which acts
        /// only in UnRegisteredLoadedConfig. Calling this while Registering or OnLine therefore
        /// changes nothing beyond TryResolve.
        /// </summary>
        public async Task StartPbxAsync()
        {
            TryResolve();
            // A fresh token source is created only from an unregistered state, because StopPbx
            // cancels the previous one and a cancelled source cannot be reset.
            if (RegisterState == PbxRegisterState.UnRegistered || RegisterState == PbxRegisterState.UnRegisteredLoadedConfig)
            {
                _cancellationTokenSource?.Dispose();
                _cancellationTokenSource = new CancellationTokenSource();
            }

            // The idle clock starts only on a full start from UnRegistered; UnloadConfigurations
            // stops it.
            if (RegisterState == PbxRegisterState.UnRegistered)
                _idleClock.Start();

            if (RegisterState == PbxRegisterState.UnRegistered)
            {
                PbxStepResultLevel = PbxStepResultLevel.Info;
                RegistrationTooltip = $"Loading Configuration ...";
                try
                {
                    // False means either cancellation or a failed line attribute setup; both are
                    // shown as a user cancel and leave the state at UnRegistered.
                    if(!await LoadedConfigurations(_cancellationTokenSource))
                    {
                        PbxStepResultLevel = PbxStepResultLevel.Unknown;
                        RegistrationTooltip = $"User Cancelled";
                        return;
                    }
                }
                catch (Exception ex)
                {
                    PbxStepResultLevel = PbxStepResultLevel.Error;
                    // RegistrationTooltip still holds the step that was running. For example, if
                    // line attribute setup throws, the text reads "...failed to be started when
                    // Loading available domains & extensions...".
                    RegistrationTooltip = $"C2C failed to be started when {RegistrationTooltip}. Please contact your system admin";
                    _logService.Error(ex,RegistrationTooltip);
                    return;
                }

                // Reached only after every setup step ran, so a later restart from this state
                // skips loading.
                RegisterState = PbxRegisterState.UnRegisteredLoadedConfig;
            }
            await StartRegister(_cancellationTokenSource);
        }

        /// <summary>
        /// Loops until it is registered, cancelled or hits a hard failure. Each pass calls Register
        /// and acts on the result code. Exceptions publish a failure and return. Cancelled returns.
        /// FailedInternalRetry waits with a growing delay. OK waits for the OnRegistrationCompleted
        /// callback.
        /// </summary>
        private async Task StartRegister(CancellationTokenSource localCancellationTokenSource)
        {
            // Seconds to wait after FailedInternalRetry. The value triples after each completed
            // wait and is capped at 600: 20, 60, 180, 540, then 600 for every later wait.
            int retryDelay = 20;
            if (RegisterState == PbxRegisterState.UnRegisteredLoadedConfig)
            {
                RegistrationTooltip = $"Registering ...";
                PbxStepResultLevel = PbxStepResultLevel.Info;
                // Checked once before the loop; missing settings end the attempt with the state
                // left at UnRegisteredLoadedConfig.
                if (!ValidateSipSettings())
                {
                    _eventAggregator.GetEvent<PbxRegistrationComplete>()
                        .Publish(new RegistrationStatusInfo()
                        {
                            RegistrationStatusLevel = RegistrationStatusLevel.Failed,
                            Message = "Unable to configure phone due to missing SIP settings. Check your settings and try again."
                        });
                    RegistrationTooltip = $"Registration failed. Please check SIP Settings";
                    PbxStepResultLevel = PbxStepResultLevel.Error;
                    return;
                }

                while (true)
                {
                    // This is how StopPbx ends the loop: it cancels the shared source, and every
                    // pass checks the source first.
                    if (localCancellationTokenSource.IsCancellationRequested)
                        return;

                    RegistrationTooltip = $"Registering ...";
                    PbxStepResultLevel = PbxStepResultLevel.Info;
                    RegisterState = PbxRegisterState.Registering;
                    // The second argument is true only when the call store holds no live calls.
                    var ret = await _extensionsService.Register(localCancellationTokenSource, _callStore.LiveCalls.Count == 0);
                    if (ret.Result == PbxStepRegistrationResultCode.ExceptionBadPingConfig ||
                        ret.Result == PbxStepRegistrationResultCode.ExceptionOccured)
                    {
                        RegistrationTooltip = ret.Info;
                        PbxStepResultLevel = PbxStepResultLevel.Error;
                        _logService.Error($"C2C: {ret.LogMessage.Message}");
                        _eventAggregator.GetEvent<PbxRegistrationComplete>()
                            .Publish(new RegistrationStatusInfo()
                            {
                                RegistrationStatusLevel = RegistrationStatusLevel.Failed, 
                                Message = $"Registration failed, {ret.FailedReason}"
                            });
                        // Returns to the loaded-config state, so a later StartPbxAsync retries
                        // registration without reloading.
                        RegisterState = PbxRegisterState.UnRegisteredLoadedConfig;
                        return;
                    }
                    else if (ret.Result == PbxStepRegistrationResultCode.Cancelled)
                    {
                        RegistrationTooltip = $"User Cancelled";
                        PbxStepResultLevel = PbxStepResultLevel.Unknown;
                        // A teardown in StopPbx may already have set UnRegistered; that state is
                        // kept so the configuration is not marked as loaded.
                        if (RegisterState != PbxRegisterState.UnRegistered)
                            RegisterState = PbxRegisterState.UnRegisteredLoadedConfig;
                        return;
                    }
                    else if (ret.Result == PbxStepRegistrationResultCode.FailedInternalRetry)
                    {
                        PbxStepResultLevel = PbxStepResultLevel.NoPingReceived;
                        RegistrationTooltip = $"Registration failed, waiting to try domains again.";
                        if (!_registrationFailedErrorHasSent)
                        {
                            _eventAggregator.GetEvent<PbxRegistrationComplete>()
                                .Publish(new RegistrationStatusInfo()
                                {
                                    RegistrationStatusLevel = RegistrationStatusLevel.Failed,
                                    Message = registerFailureMessage
                                });
                            _registrationFailedErrorHasSent = true;
                        }

                        try
                        {
                            await _taskFactory.Delay(TimeSpan.FromSeconds(retryDelay), localCancellationTokenSource.Token);
                            // The delay grows only when the wait finished. A cancelled wait skips
                            // this line, and the next pass returns at the cancellation check.
                            retryDelay = Math.Min(retryDelay * 3, 600);
                        }
                        catch (TaskCanceledException)
                        { continue; }
                        continue;
                    }
                    else if (ret.Result == PbxStepRegistrationResultCode.OK)
                    {
                        RegistrationTooltip = $"Registering. Awaiting response from {ret.LastTriedDomain}";
                        #region can retry

                        // True and false come from the OnRegistrationCompleted event; null is set
                        // on cancellation or after the timeout below.
                        var tcs = new TaskCompletionSource<bool?>();
                        // SetResult throws if a result is already set. The empty catch lets
                        // whichever of the event, the cancellation or the timeout comes first win,
                        // and the others are ignored.
                        RegisterTaskCompleted onRegisterCompleted = b => { try { tcs.SetResult(b); } catch { } };
                        _extensionsService.OnRegistrationCompleted += onRegisterCompleted;

                        var tokenCancelRegistration = localCancellationTokenSource.Token.Register(() => { try { tcs.SetResult(null); } catch { } });
                        // This Task.Delay is not tied to the token; after 64000 ms (64 seconds)
                        // without an answer, the result is forced to null.
                        if (await Task.WhenAny(tcs.Task, Task.Delay(64000)) != tcs.Task)
                        {
                            try { tcs.SetResult(null); } catch { }
                        }
                        // The handler is removed before the result is checked, so this temporary
                        // handler cannot fire on later attempts; the token registration is
                        // disposed for the same reason.
                        _extensionsService.OnRegistrationCompleted -= onRegisterCompleted;
                        tokenCancelRegistration.Dispose();

                        // The task has completed by this point, so Result does not block.
                        if (tcs.Task.Result == true)
                        { 
                            _registrationFailedErrorHasSent = false;
                            // From now on, a false completion is treated as a drop and handled by
                            // OnRegistrationNotified; StopPbx removes this handler.
                            _extensionsService.OnRegistrationCompleted += OnRegistrationNotified;
                            RegisterState = PbxRegisterState.OnLine;
                            RegistrationTooltip = "Online";
                            PbxStepResultLevel = PbxStepResultLevel.Completed;
                            _eventAggregator.GetEvent<PbxRegistrationComplete>()
                                .Publish(new RegistrationStatusInfo
                                {
                                    RegistrationStatusLevel = RegistrationStatusLevel.Active,
                                    Message = "All Extensions Registered"
                                });
                            break; // OnLine!
                        }
                        else if (tcs.Task.Result == false) //Returned False
                        {
                            RegistrationTooltip = $"Registering, switching domains...";
                            PbxStepResultLevel = PbxStepResultLevel.Info;
                            // A short pause before the next pass calls Register again. A cancel
                            // here is swallowed and then caught by the check at the top of the
                            // loop.
                            try { await _taskFactory.Delay(TimeSpan.FromMilliseconds(200), localCancellationTokenSource.Token); }
                            catch (TaskCanceledException) { }
                              
                            continue; // Will simply loop anyway
                        }
                        else // Timed out
                        {
                            // A null result is either a timeout, which is retried at once, or a
                            // cancellation, which the top-of-loop check turns into a return.
                            continue; // Will simply loop anyway
                        }
                        #endregion
                    }
                }
            }
        }

        /// <summary>
        /// Cancels any running start or retry loop, then steps the state down. OnLine and
        /// Registering both drop to UnRegisteredLoadedConfig. Only with tearDown does it go on to
        /// UnRegistered, tearing down calls and unloading configuration. Without tearDown, the
        /// configuration stays loaded so a restart only re-registers.
        /// </summary>
        public void StopPbx(bool tearDown)
        {
            _cancellationTokenSource?.Cancel();
            PbxStepResultLevel = PbxStepResultLevel.Warning;
            RegistrationTooltip = "Unregistering ...";
            if (RegisterState == PbxRegisterState.OnLine)
            {
                // Detached first, so OnRegistrationNotified no longer reacts once the PBX is being
                // stopped.
                _extensionsService.OnRegistrationCompleted -= OnRegistrationNotified;
                if(tearDown)
                    _callManager.TearDown();
                _extensionsService.UnRegister(tearDown);
                RegisterState = PbxRegisterState.UnRegisteredLoadedConfig;
            }

            // The registering loop was cancelled above; setting the state here lets the teardown
            // branch below run.
            if(RegisterState == PbxRegisterState.Registering)
                RegisterState = PbxRegisterState.UnRegisteredLoadedConfig;

            if (RegisterState == PbxRegisterState.UnRegisteredLoadedConfig && tearDown)
            {
                _callManager.TearDown();
                UnloadConfigurations();
                RegisterState = PbxRegisterState.UnRegistered;
            }
            PbxStepResultLevel = PbxStepResultLevel.Unknown;
            RegistrationTooltip = "Disconnected";
        }

        /// <summary>
        /// Resolves the collaborators from the container once, on the first StartPbxAsync.
        /// _resolved is set first, so a Resolve that throws is not retried on later calls.
        /// </summary>
        private void TryResolve()
        {
            if(!_resolved)
            {
                _resolved = true;
                _aesUtilities = _containerProvider.Resolve<IAesUtilities>();
                _sipService = _containerProvider.Resolve<ISipService>();
                _pbxDeviceValidator = _containerProvider.Resolve<IPbxDeviceValidator>();
                _sipConfigSettings = _containerProvider.Resolve<ISipConfigSettings>();
                _contactsRepository = _containerProvider.Resolve<IContactsRepository>();
                _processorManager = _containerProvider.Resolve<IProcessorManager>();
                _extensionsService = _containerProvider.Resolve<IExtensionService>();
                _buttonBoardManager = _containerProvider.Resolve<IButtonBoardManager>();
                _callManager = _containerProvider.Resolve<ICallManager>();
                _dialPlanService = _containerProvider.Resolve<IDialPlanService>();
                _callStore = _containerProvider.Resolve<ICallStore>();
                _pbxRecordingService = _containerProvider.Resolve<IPbxRecordingService>();
                _lineAttributeService = _containerProvider.Resolve<ILineAttributeService>();
            }
        }

        /// <summary>
        /// Tears down services set up in LoadedConfigurations and stops the idle clock that
        /// StartPbxAsync started.
        /// </summary>
        private void UnloadConfigurations()
        {
            _dialPlanService.TearDown(); 
            _pbxDeviceValidator.TearDown(); 
            _sipService.TearDown(); 
            _processorManager.TearDown(); 
            _buttonBoardManager.TearDown(); 
            _extensionsService.TearDown(); 
            _idleClock.Stop(); 
            _callStore.TearDown(); 
            _contactsRepository.TearDown(); 
        }

        #region SIP Setting Validation

        /// <summary>
        /// Returns false when any required SIP value is blank: the provider, any domain, the auth
        /// id, the decrypted password, the auth username, or any extension number. An empty domain
        /// list or extension list passes.
        /// </summary>
        private bool ValidateSipSettings()
        {
            // The password from the user info cache takes priority; the preference password is
            // used only when that one is null or empty.
            string encryptedPassword = !string.IsNullOrEmpty(_userInfoCacheService.Value.SipEncryptedPassword)
                ? _userInfoCacheService.Value.SipEncryptedPassword : _userPreferenceCacheService.Pbx?.EncryptedPassword;

            // When Pbx is null, the first test is true and the || short-circuits, so the later Pbx
            // accesses are never reached.
            if (string.IsNullOrWhiteSpace(_userPreferenceCacheService.Pbx?.Provider) ||
                _userPreferenceCacheService.Pbx.Domains.Any(string.IsNullOrWhiteSpace) ||
                string.IsNullOrWhiteSpace(_userPreferenceCacheService.Pbx.AuthId) ||
                string.IsNullOrWhiteSpace(SipPasswordExtension.GetSipDecryptedPassword(_aesUtilities, encryptedPassword))||
                string.IsNullOrWhiteSpace(_userPreferenceCacheService.Pbx.AuthUsername) ||
                    _extensionInfoCacheService.Extensions.Any(ext => string.IsNullOrWhiteSpace(ext.Extension)))
            {
                _pbxErrorService.ShowError(@"Unable to configure phone due to missing SIP settings. Check your settings and try again.", false, "");
                _logService.Error("C2C:Unable to configure phone - reason:Missing SIP setting");
                // Logs only whether the cached password exists, never its value.
                _logService.Error($"UserInfo.SipEncrypPass hasValue={!string.IsNullOrEmpty(_userInfoCacheService.Value.SipEncryptedPassword)}");
                return false;
            }

            return true;
        }

        #endregion

    }
}
