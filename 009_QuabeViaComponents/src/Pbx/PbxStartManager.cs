/*
 * Starts, registers and stops the phone's PBX connection, and reports progress to bindings through
 * RegisterState, RegistrationTooltip, PbxStepResultLevel and IsLoading. StartPbxAsync resolves
 * services once and runs each service's Setup in a fixed order. It then hands off to
 * StartRegister, which repeats register attempts with back-off and waits on the extension
 * service's completion event. StopPbx can abort loading or registration through a shared
 * CancellationTokenSource. StopPbx(false) only unregisters, while StopPbx(true) also tears the
 * services down and returns to Unregistered. After a success, OnRegistrationNotified listens for
 * later failures and restarts registration.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MineTra.Components.Gateway;
using DrameNix.Common.Components.Extension;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.Events;
using DrameNix.Common.Pbx;
using DrameNix.Contracts;
using QuabeVia.Components.Extensions;
using C9ButtonBoard.Contracts;
using DalbeDex.Common.Components.CallManager;
using DalbeDex.Common.Components.CallManager.PbxRecording;
using DalbeDex.Common.Components.Services.DialPlanServices;
using DalbeDex.Common.Components.Services.DirectoryServices;
using DalbeDex.Common.Components.Services.ExtensionServices;
using DalbeDex.Common.Components.Services.PbxServices;
using DalbeDex.Common.Components.Services.SipServices;
using DalbeDex.Common.Extensions;
using DalbeDex.Common.Models;
using DrariRia.MediaSession;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using DrameNix.Common.Concurrency;
using C9Logging.Contracts;

namespace QuabeVia.Components.Pbx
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

        /// <summary>
        /// Shared by the failure-notification path and the delayed-registration path, so both
        /// publish the same text.
        /// </summary>
        private const string registerFailureMessage = "Registration of extension(s) failed.";

        private IButtonBoardManager _buttonBoardManager;
        /// <summary>
        /// Shared by StartPbxAsync, LoadedConfigurations, StartRegister and StopPbx. It is replaced
        /// only when a start begins from Unregistered or LoadingConfigurationCompleted, and StopPbx
        /// cancels it.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        private IContactsRepository _contactsRepository;
        private IExtensionService _extensionsService;
        private IProcessorManager _processorManager;
        private PbxRegisterState _registerState;
        private IDialPlanService _dialPlanService;
        private ICallStore _callStore;
        private bool _resolved;
        /// <summary>
        /// Keeps a failure event from being published again while retries continue. It is cleared
        /// only after a successful registration.
        /// </summary>
        private bool _registrationFailedErrorHasSent;
        private ISipConfigSettings _sipConfigSettings;
        private ISipService _sipService;
        private ICallManager _callManager;
        private bool _isLoading;
        private string _registrationTooltip;
        private PbxStepResultLevel _pbxStepResultLevel;
        private IPbxRecordingService _pbxRecordingService;
        private ILineAttributeService _lineAttributeService;
        private IPbxDeviceValidator _pbxDeviceValidator;
        private IAesUtilities _aesUtilities;

        public PbxStartManager(ILogService logService, IIdleClock idleClock
        , IDispatcherProvider dispatcherProvider, IContainerProvider containerProvider
        , IUserPreferenceCacheService userPreferenceCacheService, IEventAggregator eventAggregator
        , ITaskFactory taskFactory, IPbxErrorService pbxErrorService
        , IExtensionInfoCacheService extensionInfoCacheService
        , IUserInfoCacheService userInfoCacheService)
        {
            // Only constructor-injected services are stored here. The PBX services come later from
            // TryResolve and stay null until the first StartPbxAsync.
            _logService = logService;
            _idleClock = idleClock;
            _dispatcherProvider = dispatcherProvider;
            _containerProvider = containerProvider;
            _userPreferenceCacheService = userPreferenceCacheService;
            _eventAggregator = eventAggregator;
            _taskFactory = taskFactory;
            PbxStepResultLevel = PbxStepResultLevel.DefaultNeutral;
            RegistrationTooltip = "Disconnected";
            _pbxErrorService = pbxErrorService;
            _extensionInfoCacheService = extensionInfoCacheService;
            _userInfoCacheService = userInfoCacheService;
        }

        public void OnApplicationShutDown()
        {
            // Unregisters only from a completed registration. The phone object is disposed through
            // null-conditional access, so shutdown also works when nothing was ever resolved.
            if (RegisterState == PbxRegisterState.RegisterCompleted)
                _extensionsService.UnRegister(true);

            //Clean up the phone:
            _processorManager?.CAbtoPhoneClass?.Dispose();
        }

        public PbxRegisterState RegisterState
        {
            get => _registerState;
            set
            {
                // The explicit RaisePropertyChanged notifies listeners on every assignment, even a
                // repeated state. IsLoading is derived here and is true for every state except
                // RegisterCompleted.
                _registerState = value;
                SetProperty(ref _registerState, value);
                IsLoading = value != PbxRegisterState.RegisterCompleted;
                RaisePropertyChanged();
            }
        }

        public string RegistrationTooltip
        {
            get => _registrationTooltip;
            set
            {
                _registrationTooltip = value;
                SetProperty(ref _registrationTooltip, value);
                RaisePropertyChanged();
            }
        }

        public PbxStepResultLevel PbxStepResultLevel
        {
            get => _pbxStepResultLevel;
            set
            {
                _pbxStepResultLevel = value;
                SetProperty(ref _pbxStepResultLevel, value);
                RaisePropertyChanged();
            }
        }

        private async Task<bool> LoadedConfigurations(CancellationTokenSource tokenSource)
        {
            // Returns false before touching any service if a stop has already cancelled the shared
            // source. StartPbxAsync reports that as a user cancellation.
            if (_cancellationTokenSource.IsCancellationRequested) return false;

            // The tooltip is set before each step so a throwing step can be named in
            // StartPbxAsync's error text. For example, a throw inside _sipConfigSettings.Setup
            // gives text ending "when Loading SIP settings.... Please contact your system admin".
            RegistrationTooltip = "Loading SIP settings...";
            _sipConfigSettings.Setup(_aesUtilities);

            RegistrationTooltip = "Loading line attributes from preferences...";
            _extensionsService.Setup();

            RegistrationTooltip = "Loading available domains & extensions...";
            // This is the only awaited step and the only one that can stop the sequence by
            // returning false, in which case all later steps are skipped.
            if (!await _lineAttributeService.Setup(tokenSource)) return false;

            RegistrationTooltip = "Communicating with Button Board...";
            // Runs after _extensionsService.Setup because it reads UserExtensions. Only contacts
            // and extensions that implement IPbxButtonBoardItem are passed on.
            _buttonBoardManager.Setup(_contactsRepository.Contacts.OfType<IPbxButtonBoardItem>().ToList(),
                _extensionsService.UserExtensions.OfType<IPbxButtonBoardItem>().ToList());

            RegistrationTooltip = "Launching processor manager...";
            _processorManager.Setup();

            RegistrationTooltip = "Registering with SIP services...";
            _sipService.Setup();

            RegistrationTooltip = "Starting up devices...";
            _pbxDeviceValidator.Setup();

            RegistrationTooltip = "Starting up recording services...";
            _pbxRecordingService.Setup();

            RegistrationTooltip = "Setting up dial plan...";
            _dialPlanService.Setup();

            RegistrationTooltip = "Setting up call store...";
            _callStore.Setup();

            return true;
        }

        private void OnRegistrationNotified(bool isSuccessful)
        {
            // Only failures are handled and success notifications are ignored. The restart is
            // queued on the dispatcher, and StartPbxAsync is not awaited there.
            if (!isSuccessful)
            {
                //Deal with the failure of IM line registration on another thread.
                _dispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
                {
                    _eventAggregator.GetEvent<PbxRegistrationComplete>().Publish(new RegistrationStatusInfo
                    { RegistrationStatusLevel = RegistrationStatusLevel.Error, Message = registerFailureMessage });
                    // Setting the flag first stops the retry loop from publishing the same failure
                    // again. StopPbx(false) leaves the state at LoadingConfigurationCompleted, so
                    // StartPbxAsync skips loading and goes straight to registering.
                    _registrationFailedErrorHasSent = true;
                    StopPbx(false);
                    StartPbxAsync();
                }));
            }
        }

        public async Task StartPbxAsync()
        {
            TryResolve();

            // A fresh token source is made only when no load or registration is running. In
            // Registering or RegisterCompleted the old source is kept, and StartRegister does
            // nothing because it acts only from LoadingConfigurationCompleted.
            if (RegisterState == PbxRegisterState.Unregistered ||
                RegisterState == PbxRegisterState.LoadingConfigurationCompleted)
            {
                _cancellationTokenSource?.Dispose();
                _cancellationTokenSource = new CancellationTokenSource();
            }

            // The idle clock starts only on a full start from Unregistered; UnloadConfigurations
            // stops it.
            if (RegisterState == PbxRegisterState.Unregistered)
                _idleClock.Start();

            if (RegisterState == PbxRegisterState.Unregistered)
            {
                PbxStepResultLevel = PbxStepResultLevel.DefaultInprogress;
                RegistrationTooltip = "Loading Configuration ...";
                try
                {
                    // False means cancellation was requested or the line attribute setup returned
                    // false.
                    if (!await LoadedConfigurations(_cancellationTokenSource))
                    {
                        PbxStepResultLevel = PbxStepResultLevel.DefaultNeutral;
                        RegistrationTooltip = "User Cancelled";
                        return;
                    }
                }
                catch (Exception exc)
                {
                    // RegistrationTooltip still holds the step that was running, so the message
                    // names it. The state stays Unregistered, so the next call retries from the
                    // beginning.
                    PbxStepResultLevel = PbxStepResultLevel.DefaultError;
                    RegistrationTooltip =
                        $"C2C failed to be started when {RegistrationTooltip}. Please contact your system admin";
                    _logService.Error(exc, RegistrationTooltip);
                    return;
                }

                RegisterState = PbxRegisterState.LoadingConfigurationCompleted;
            }

            await StartRegister(_cancellationTokenSource);
        }

        /// <summary>
        /// The task to register a user's account on phone.
        /// </summary>
        private async Task StartRegister(CancellationTokenSource localCancellationTokenSource)
        {
            //We will retry to register domains every [X] seconds in the case where no domains are able to establish a connection at first.
            int retryDelay = 20; //This will be in seconds and will increase in the following loop until a max of 10 minutes if the initial register fails.

            // Registration proceeds only once configuration is loaded; in any other state the
            // method returns at once.
            if (RegisterState == PbxRegisterState.LoadingConfigurationCompleted)
            {
                RegistrationTooltip = "Registering ...";
                PbxStepResultLevel = PbxStepResultLevel.DefaultInprogress;
                
                // Fails before any register attempt when a required SIP setting is missing. The
                // state stays LoadingConfigurationCompleted, so a later start can try again.
                if (!ValidateSipSettings())
                {
                    _eventAggregator.GetEvent<PbxRegistrationComplete>().Publish(new RegistrationStatusInfo
                    {
                        RegistrationStatusLevel = RegistrationStatusLevel.Error,
                        Message = "Unable to configure phone due to missing SIP settings. Check your settings and try again."
                    });
                    RegistrationTooltip = "Registration failed. Please check SIP Settings";
                    PbxStepResultLevel = PbxStepResultLevel.DefaultError;                    
                    return;
                }
                while (true)
                {
                    // Each pass checks cancellation first, and waits that end by cancellation loop
                    // back here to exit.
                    if (localCancellationTokenSource.IsCancellationRequested) return;
                    RegistrationTooltip = "Registering ...";
                    PbxStepResultLevel = PbxStepResultLevel.DefaultInprogress;

                    RegisterState = PbxRegisterState.Registering;
                    // The second argument is true only when the call store holds no live calls. A
                    // result that matches none of the branches below loops and registers again.
                    var result = await _extensionsService.Register(localCancellationTokenSource, _callStore.LiveCalls.Count == 0);

                    if (result.Result == PbxStepRegistrationResultCode.Error || result.Result == PbxStepRegistrationResultCode.FatalError)
                    {
                        RegistrationTooltip = result.Info;
                        PbxStepResultLevel = PbxStepResultLevel.DefaultError;
                       
                        _logService.Error($"C2C: {result.LogMessage.Message}");
                        _eventAggregator.GetEvent<PbxRegistrationComplete>().Publish(new RegistrationStatusInfo
                        {
                            RegistrationStatusLevel = RegistrationStatusLevel.Error,
                            Message =
                                $"Registration failed, {result.FailedReason}"
                        });

                        // Resetting to LoadingConfigurationCompleted lets a later StartPbxAsync
                        // retry registration without reloading configuration.
                        RegisterState = PbxRegisterState.LoadingConfigurationCompleted;
                        return;
                    }
                    if (result.Result == PbxStepRegistrationResultCode.UserCancelled)
                    {
                        RegistrationTooltip = "User Cancelled";
                        PbxStepResultLevel = PbxStepResultLevel.DefaultNeutral;
                        // If StopPbx(true) has already moved the state to Unregistered, it is left
                        // there so the next start reloads configuration.
                        if (RegisterState != PbxRegisterState.Unregistered)
                            RegisterState = PbxRegisterState.LoadingConfigurationCompleted;
                        return;
                    }
                    if (result.Result == PbxStepRegistrationResultCode.RegistrationDelayed)
                    {                        
                        // Retry logic.
                        PbxStepResultLevel = PbxStepResultLevel.DefaultFatalError;
                        RegistrationTooltip = "Registration failed, waiting to try domains again.";
                        // Publishes the failure once per failing spell; OnRegistrationNotified may
                        // already have set the flag.
                        if (!_registrationFailedErrorHasSent)
                        {
                            _eventAggregator.GetEvent<PbxRegistrationComplete>().Publish(new RegistrationStatusInfo
                            {
                                RegistrationStatusLevel = RegistrationStatusLevel.Error,
                                Message = registerFailureMessage
                            });
                            _registrationFailedErrorHasSent = true;
                        }
                        try
                        {
                            // retryDelay starts at 20 seconds and triples after each wait, capped
                            // at 600, giving waits of 20, 60, 180, 540, 600, 600 seconds and so
                            // on.
                            await _taskFactory.Delay(TimeSpan.FromSeconds(retryDelay), token: localCancellationTokenSource.Token);

                            //Increment retryDelay.  It'll be three times as long after each failure until a max of 10 minutes.                            
                            retryDelay = Math.Min(retryDelay * 3, 600);
                            continue;
                        }
                        catch (TaskCanceledException taskCanceledException)
                        {
                            // Cancellation ends the wait early, and the check at the top of the
                            // loop then returns.
                            continue;
                        }
                    }

                    //Wait for registration to complete then deal with the result.                    
                    if (result.Result == PbxStepRegistrationResultCode.RegistrationInprogress)
                    {
                        RegistrationTooltip = $"Registering. Awaiting response from {result.LastTriedDomain}";

                        // Completes with true or false from the extension service's completion
                        // event, or with null on cancellation or after 64 seconds with no
                        // response.
                        var tcs = new TaskCompletionSource<bool?>();
                        RegisterTaskCompleted onRegisterCompleted = b =>
                        {
                            // SetResult throws once the task is already complete, so only the
                            // first signal counts and later ones are ignored.
                            try { tcs.SetResult(b); } catch { }
                        };

                        _extensionsService.OnRegistrationCompleted += onRegisterCompleted;

                        var tokenCancelRegistration = localCancellationTokenSource.Token.Register(() =>
                        {
                            try { tcs.SetResult(null); } catch { }
                        });                        

                        // On timeout null is set. If a result arrived in the meantime, the throw
                        // is swallowed, so tcs is always complete afterwards and reading Result
                        // below does not block.
                        if(await Task.WhenAny(tcs.Task, Task.Delay(64000)) != tcs.Task)
                        {
                            try { tcs.SetResult(null); } catch { }
                        }

                        // The temporary handler and the token registration are removed before the
                        // result is acted on, so later signals no longer reach this tcs.
                        _extensionsService.OnRegistrationCompleted -= onRegisterCompleted;
                        tokenCancelRegistration.Dispose();

                        //We either got a result or it was cancelled.
                        if (tcs.Task.Result == true)
                        {
                            //Successful.  Now bind to line check the line registration status.                            
                            _registrationFailedErrorHasSent = false;
                            // From here on, OnRegistrationNotified watches for later registration
                            // failures until StopPbx detaches it; break then ends the loop.
                            _extensionsService.OnRegistrationCompleted += OnRegistrationNotified;
                            RegisterState = PbxRegisterState.RegisterCompleted;
                            RegistrationTooltip = "Online";
                            PbxStepResultLevel = PbxStepResultLevel.DefaultOn;
                            _eventAggregator.GetEvent<PbxRegistrationComplete>().Publish(new RegistrationStatusInfo
                            {
                                RegistrationStatusLevel = RegistrationStatusLevel.Success,
                                Message = "All Extensions Registered"
                            });
                            break;
                        }
                        //Move on to the next domain.
                        else if(tcs.Task.Result == false)
                        {
                            //Give the user some time to read the tool tip.
                            RegistrationTooltip = "Registering, switching domains...";
                            // A false result retries after a short pause. A null result from a
                            // timeout or cancellation loops immediately, and on cancellation the
                            // check at the top returns.
                            PbxStepResultLevel = PbxStepResultLevel.DefaultInprogress;
                            try { await _taskFactory.Delay(TimeSpan.FromMilliseconds(200), token: localCancellationTokenSource.Token); }
                            catch (TaskCanceledException taskCanceledException) { }
                        }                        
                    }
                }
            }
        }
        public void StopPbx(bool tearDown)
        {
            _cancellationTokenSource?.Cancel(); //We will cancel any register attempts that are ongoing.
            PbxStepResultLevel = PbxStepResultLevel.DefaultWarning;
            RegistrationTooltip = "Unregistering ...";

            // Detaching OnRegistrationNotified first keeps later completion events from restarting
            // registration during the stop.
            if (RegisterState == PbxRegisterState.RegisterCompleted)
            {
                _extensionsService.OnRegistrationCompleted -= OnRegistrationNotified;
                if (tearDown)
                    _callManager.TearDown();
                _extensionsService.UnRegister(tearDown);
                RegisterState = PbxRegisterState.LoadingConfigurationCompleted;
            }

            // A stop during registration only resets the state; the cancelled token ends the loop
            // in StartRegister.
            if (RegisterState == PbxRegisterState.Registering)
            {
                RegisterState = PbxRegisterState.LoadingConfigurationCompleted;
            }

            // Only a teardown unloads services and returns to Unregistered. For example,
            // StopPbx(false) from RegisterCompleted ends at LoadingConfigurationCompleted, so the
            // next start only re-registers.
            if (RegisterState == PbxRegisterState.LoadingConfigurationCompleted && tearDown)
            {
                _callManager.TearDown();
                UnloadConfigurations();
                RegisterState = PbxRegisterState.Unregistered;
            }

            // The final tooltip and level are set whatever state the stop began in.
            PbxStepResultLevel = PbxStepResultLevel.DefaultNeutral;
            RegistrationTooltip = "Disconnected";
        }

        private void TryResolve()
        {
            // Resolves the container services on first use and keeps them for the object's
            // lifetime.
            if (!_resolved)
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

        private void UnloadConfigurations()
        {
            // Tears down the loaded services and stops the idle clock that StartPbxAsync started;
            // it is called only from StopPbx with tearDown set.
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

        private bool ValidateSipSettings()
        {
            // The password in the user info cache takes precedence. The preferences password is
            // the fallback when the cached one is null or empty.
            var encryptedPassword = !string.IsNullOrEmpty(_userInfoCacheService.Value.SipEncryptedPassword)
                ? _userInfoCacheService.Value.SipEncryptedPassword
                : _userPreferenceCacheService.Pbx?.EncryptedPassword;

            // Every value must be non-blank, including the decrypted password, each domain and
            // each extension number. A null Pbx preference fails at the provider check. An empty
            // domain or extension list passes, since Any over no items is false.
            if (string.IsNullOrWhiteSpace(_userPreferenceCacheService.Pbx?.Provider) ||
                _userPreferenceCacheService.Pbx.Domains.Any(string.IsNullOrWhiteSpace) ||
                string.IsNullOrWhiteSpace(_userPreferenceCacheService.Pbx.AuthId) ||
                    string.IsNullOrWhiteSpace(_aesUtilities.GetSipDecryptedPassword(encryptedPassword)) ||
                string.IsNullOrWhiteSpace(_userPreferenceCacheService.Pbx.AuthUsername) ||
                _extensionInfoCacheService.Extensions.Any(
                    ext => string.IsNullOrWhiteSpace(ext.Extension)))
            {
                _pbxErrorService.ShowError("Unable to configure phone due to missing SIP settings. Check your settings and try again.", false);
                _logService.Error(
                    "C2C:Unable to configure phone - reason:Missing SIP setting");
                // Logs only whether a cached password existed, not its value.
                _logService.Error($"UserInfo.SipEncrypPass hasValue={!string.IsNullOrEmpty(_userInfoCacheService.Value.SipEncryptedPassword)}");
                return false;
            }

            return true;
        }

        public bool IsLoading
        {
            get => _isLoading;
            // Set only by the RegisterState setter in this class.
            set => SetProperty(ref _isLoading, value);
        }
    }
}
