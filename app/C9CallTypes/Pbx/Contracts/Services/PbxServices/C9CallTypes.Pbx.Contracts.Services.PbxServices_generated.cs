namespace C9CallTypes.Pbx.Contracts.Services.PbxServices
{
    using System;
    using System.ComponentModel;
    using System.Threading.Tasks;
    using MineTra.Contracts;
    using DrameNix.Common;
    using DrameNix.Common.DialPadState;


    /// <summary>
    /// Defines a service for managing and reporting on the progress of executing user intiated click actions.
    /// </summary>
    public partial interface ICallProgressService
    {
        /// <summary>
        /// True between StartExecutingClickAction and StopExecutingClickAction. Every start should
        /// be paired with a stop, or the flag stays set.
        /// </summary>
        bool IsExecutingClickAction { get; }

        void StartExecutingClickAction();

        void StopExecutingClickAction();
    }

    /// <summary>
    /// Defines operations for an idle clock.
    /// </summary>
    public partial interface IIdleClock
    {
        /// <summary>
        /// Start and Stop control the clock. CurrentTime gives its current time.
        /// </summary>
        void Start();
        void Stop();
        System.DateTime CurrentTime { get; }
    }

    /// <summary>
    /// Defines a service for validating a device is available for placing a call.
    /// </summary>
    public partial interface IPbxDeviceValidator
    {
        /// <summary>Determines whether this instance response can accept the specified device.</summary>
        /// <param name="deviceTarget"></param>
        /// <returns>
        ///   <c>true</c> if this instance [can make call] the specified device target; otherwise, <c>false</c>.
        /// </returns>
        bool CanMakeCall(AudioDeviceTarget? deviceTarget = null);

        /// <summary>
        /// Shows the warning about the default audio device.
        /// </summary>
        void SetDefaultAudioDeviceWarning();

        /// <summary>
        /// Setup and TearDown bracket the validator's lifetime.
        /// </summary>
        void Setup();

        void TearDown();
    }

    /// <summary>
    /// Defines a service interface to display, and dismiss an error message from the UI.
    /// </summary>
    public partial interface IPbxErrorService
    {
        /// <summary>
        /// Shows message in the error banner. allowToast also permits a toast, and buttonLabel
        /// defaults to an empty string.
        /// </summary>
        void ShowError(string message, bool allowToast = false, string buttonLabel = "");

        /// <summary>
        /// Closes the error banner.
        /// </summary>
        void CloseError();

        /// <summary>
        /// Gets the message that displays in an error banner.
        /// </summary>
        string Message { get; }
    }
    /// <summary>
    /// Defines operations for a pbx manager.
    /// </summary>
    public partial interface IPbxManagerBase : QuabeVia.Components.ExtensionAppearances.ISpeedDialExtensionManager<IPbxSpeedDialViewModel, IPbxExtensionViewModel>, QuabeVia.Components.ExtensionAppearances.IRegistrable
    {
        #region Complete Conferences and transfers
        /// <summary>
        /// Whether the call can be put into conference hold.
        /// </summary>
        bool CanConferenceHold(C9CallTypes.Pbx.Contracts.Services.CallManager.ICallModel callModel);
        /// <summary>
        /// Determines whether this instance can complete transfer for the specified call model.
        /// </summary>
        /// <param name="callModel">The call model.</param>
        /// <returns>
        ///   <c>true</c> if this instance [can complete transfer] the specified call model; otherwise, <c>false</c>.
        /// </returns>
        bool CanCompleteTransfer(C9CallTypes.Pbx.Contracts.Services.CallManager.ICallModel callModel);

        /// <summary>
        /// Completes the transfer.
        /// </summary>
        /// <param name="callModel">The call model.</param>
        void CompleteTransfer(C9CallTypes.Pbx.Contracts.Services.CallManager.ICallModel callModel);
        /// <summary>
        /// CanCompleteConference should be checked before calling CompleteConference.
        /// </summary>
        bool CanCompleteConference(C9CallTypes.Pbx.Contracts.Services.CallManager.ICallModel callModel);
        void CompleteConference(C9CallTypes.Pbx.Contracts.Services.CallManager.ICallModel callModel, InvokeSource invokeSource);
        #endregion

        /// <summary>
        /// Determines whether this instance can resume a call.
        /// </summary>
        /// <param name="callModel">The call model.</param>
        /// <returns>
        ///   <c>true</c> if this instance can resume the specified call model; otherwise, <c>false</c>.
        /// </returns>
        bool CanResume(C9CallTypes.Pbx.Contracts.Services.CallManager.ICallModel callModel);

        /// <summary>
        /// Resumes the specified active call.
        /// </summary>
        /// <param name="callModel">The call model.</param>
        void ResumePbx(C9CallTypes.Pbx.Contracts.Services.CallManager.ICallModel callModel, InvokeSource invokeSource);
    }

    /// <summary>
    /// Defines a service for managing a PBX start.
    /// </summary>
    public partial interface IPbxStartManager : INotifyPropertyChanged
    {
        /// <summary>
        /// Starts the phone system client asynchronously. IsLoading, RegistrationTooltip and
        /// PbxStepResultLevel report its progress.
        /// </summary>
        Task StartPbxAsync();
        bool IsLoading { get; set; }
        string RegistrationTooltip { get; set; }
        PbxStepResultLevel PbxStepResultLevel { get; set; }

        /// <summary>
        /// Stops the client; tearDown requests a full teardown.
        /// </summary>
        void StopPbx(bool tearDown);
        /// <summary>
        /// Current registration state; see PbxRegisterState for the order of states.
        /// </summary>
        PbxRegisterState RegisterState { get; set; }


        /// <summary>
        /// Called on application exit so that the client can shut down.
        /// </summary>
        void OnApplicationShutDown();
    }

    /// <summary>
    /// Defines operation for a result of registering the telephone to PBX.
    /// </summary>
    public partial interface IPbxStepRegistrationResult
    {
        /// <summary>
        /// Outcome code, failure reason, extra info and level of the step.
        /// </summary>
        PbxStepRegistrationResultCode Result { get; set; }
        string FailedReason { get; set; }
        string Info { get; set; }
        PbxStepResultLevel PbxStepResultLevel { get; set; }

        /// <summary>
        /// Whether Steprunner should retry running this step.
        /// </summary>
        bool Retry { get; set; }

        /// <summary>
        /// Log entry for this result.
        /// </summary>
        LogMessage LogMessage { get; }

        /// <summary>
        /// Last domain tried, for use when the next attempt picks a domain (see DomainsExhausted).
        /// </summary>
        string LastTriedDomain { get; set; }
    }
    /// <summary>
    /// States run in order from None through ConfigurationLoaded and Registering to Registered.
    /// </summary>
    public enum PbxRegisterState
    {
        /// <summary>
        /// No configuration has been loaded yet.
        /// </summary>
        None,
        ConfigurationLoaded,
        Registering,
        Registered,

        // Members below are added from the callers: the same states under the names the start
        // manager uses.
        UnRegistered = None,
        UnRegisteredLoadedConfig = ConfigurationLoaded,
        OnLine = Registered
    }

    /// <summary>
    /// Defines the level of this result.
    /// </summary>
    public enum PbxStepResultLevel
    {
        /// <summary>
        /// Unregistered success.
        /// </summary>
        Idle,

        /// <summary>
        ///  Phone is UnRegistering now.
        /// </summary>
        UnRegistering,

        /// <summary>
        ///  Phone is Registering now.
        /// </summary>
        Registering,

        /// <summary>
        ///  Registration succeeded.
        /// </summary>
        Success,

        /// <summary>
        /// Registration failed without a retry.
        /// </summary>
        Faulted,

        /// <summary>
        /// Registration failed and a retry is pending.
        /// </summary>
        RegisterFailedAndWaiting,

        // Members below are added from the callers: the same levels under the names the start
        // manager and the extension service use.
        Unknown = Idle,
        Warning = UnRegistering,
        Info = Registering,
        InProgress = Registering,
        Completed = Success,
        Error = Faulted,
        NoPingReceived = RegisterFailedAndWaiting
    }

    /// <summary>
    /// Defines the result code.
    /// </summary>
    public enum PbxStepRegistrationResultCode
    {
        /// <summary>
        /// None means no outcome yet and Requested means the request was sent.
        /// </summary>
        None,
        Requested,
        /// <summary>
        /// TimeOut means no reply arrived in time; UserCanceled means the user stopped the attempt.
        /// </summary>
        TimeOut,
        UserCanceled,

        /// <summary>
        /// No primary extension was configured, or no domain was configured.
        /// </summary>
        NoPrimaryExtension,
        NoDomain,
        /// <summary>
        /// Every configured domain was tried and none succeeded.
        /// </summary>
        DomainsExhausted,

        // Members below are added from the callers. The extension service sets a code under one
        // name and the start manager reads it under another: a sent request (OK), a cancel, the
        // two settings failures that end the attempts, and no usable domain, which is retried.
        Failed,
        OK = Requested,
        Timeout = TimeOut,
        Cancelled = UserCanceled,
        RegistrationConfigureSettingsNotFound = NoPrimaryExtension,
        ExceptionOccured = NoPrimaryExtension,
        RegistrationConfigureNoDomainsAvailable = NoDomain,
        ExceptionBadPingConfig = NoDomain,
        CouldNotFindDomain = DomainsExhausted,
        FailedInternalRetry = DomainsExhausted
    }

    /// <summary>
    /// Overall status of registration.
    /// </summary>
    public enum RegistrationStatusLevel
    {
        /// <summary>
        /// CompleteFailure means no extension registered.
        /// </summary>
        CompleteFailure,

        /// <summary>
        /// Success means registration completed.
        /// </summary>
        Success,

        /// <summary>
        /// Registered, but a divert setting conflicts.
        /// </summary>
        SuccessWithDivertConflict,

        /// <summary>
        /// The phone is not registered.
        /// </summary>
        Unregistered,

        // Members below are added from the callers: the same levels under the names that the
        // publishers and the readers of the registration event use.
        Failed = CompleteFailure,
        Active = Success,
        Registered = Success,
        Warning = SuccessWithDivertConflict,
        ConflictDetected = SuccessWithDivertConflict,
        Informational = Unregistered,
        UnRegistered = Unregistered
    }
}
