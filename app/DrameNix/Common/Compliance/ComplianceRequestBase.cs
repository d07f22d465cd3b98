/*
 * Holds one compliance request's data and what it derives from the socket snapshot it is given.
 * Each constructor copies the identifiers, flags, states and service handles unchanged. It then
 * resolves the user's session and audio device from a socket by user name, and records the
 * recording file name and channel mode for the request. Derived requests supply the concrete state
 * type. SanityCheckHasError is the one check the base class performs: it rejects a request whose
 * current socket is missing and logs why.
 */
namespace DrameNix.Common.Compliance
{
    using C9Logging.Contracts;
    using MineTra.Contracts;
    using MineTra.Contracts.Gateway;
    using MineTra.Contracts.Gateway.Models;
    using DrameNix.Common.Components.ActivityRecord;
    using DrameNix.Common.Components.Gateway;
    using DrameNix.Common.Components.Logging;
    using QuabeVia.Components.DialBoard.Button;
    using System;

    /// <summary>
    /// Immutable snapshot of one call-state change for a user; the three constructors differ only
    /// in where recording file and channel mode come from.
    /// </summary>
    public abstract class ComplianceRequestBase<TState> : IComplianceRequest<TState>
    {
        /// <summary>
        /// Two-snapshot form: previous and current socket and state are passed separately, so a
        /// derived request can compare them to see what changed. Recording details are read from
        /// the current socket rather than passed in.
        /// </summary>
        protected ComplianceRequestBase(string c9ReferenceNumber, 
                                        string vcId, 
                                        string vcinstId,
                                        string usId,
                                        string version,
                                        bool opusVad, 
                                        bool isRecorded, 
                                        string userName, 
                                        string buttonLabel, 
                                        SocketObject previousSocketObject, 
                                        SocketObject currentSocketObject, 
                                        TState previousState, 
                                        TState currentState, 
                                        ComplianceRequestReason requestReason,
                                        IGatewayService gatewayService,
                                        ILogService logService,
                                        IRefreshLoginService refreshLoginService,
                                        ICallComplianceListener listener)
        {
            // Arguments are stored as given, without validation, so a null identifier or service
            // handle is only noticed where it is later used.
            UserName = userName;
            PreviousSocketObject = previousSocketObject;
            CurrentSocketObject = currentSocketObject;
            CurrentState = currentState;
            PreviousState = previousState;
            C9ReferenceNumber = c9ReferenceNumber;
            VcId = vcId;
            VcInstId = vcinstId;
            UsID = usId;
            Version = version;
            OpusVad = opusVad;
            IsRecorded = isRecorded;
            ComplianceRequestReason = requestReason;
            GatewayService = gatewayService;
            LogService = logService;
            RefreshLoginService = refreshLoginService;
            Listener = listener;
            ButtonLabel = buttonLabel;
            // A null socket leaves the session unset, so SanityCheckHasError can report it.
            MeCurrentSession = currentSocketObject?.Sessions.MatchUserSession(userName);

            // Unlike the other two constructors, file name and channel mode come from the current
            // socket object itself, so they reflect the snapshot taken after the change.
            RecordingFileName = currentSocketObject.RecordingFileName();
            RecordingChannelizedMode = currentSocketObject.GetRecordingChannelizedMode();
            SelfActiveAudioDevice = currentSocketObject.GetDeviceOf(userName);
        }

        /// <summary>
        /// Single-snapshot form: previous and current socket and state are the same object, so no
        /// transition can be seen from them; recording details come from the caller.
        /// </summary>
        protected ComplianceRequestBase(string c9ReferenceNumber,
                                        string vcId, 
                                        string vcinstId, 
                                        string usId, 
                                        string version, 
                                        bool opusVad, 
                                        bool isRecorded, 
                                        string userName, 
                                        string buttonLabel, 
                                        SocketObject lastSocketObject, 
                                        TState state,
                                        string recordingFileName,
                                        bool isChannelized,
                                        ComplianceRequestReason requestReason,
                                        IGatewayService gatewayService,
                                        ILogService logService,
                                        IRefreshLoginService refreshLoginService,
                                        ICallComplianceListener listener)
        {
            UserName = userName;
            PreviousSocketObject = lastSocketObject;
            CurrentSocketObject = lastSocketObject;
            CurrentState = state;
            // Setting both states to the same value means any previous-versus-current comparison
            // in a derived request finds no difference.
            PreviousState = state;
            C9ReferenceNumber = c9ReferenceNumber;
            VcId = vcId;
            VcInstId = vcinstId;
            UsID = usId;
            Version = version;
            OpusVad = opusVad;
            IsRecorded = isRecorded;
            ComplianceRequestReason = requestReason;
            GatewayService = gatewayService;
            LogService = logService;
            RefreshLoginService = refreshLoginService;
            Listener = listener;
            ButtonLabel = buttonLabel;
            // The null-conditional covers Sessions access only; GetDeviceOf below is called on
            // lastSocketObject regardless.
            MeCurrentSession = lastSocketObject?.Sessions.MatchUserSession(userName);

            RecordingFileName = recordingFileName;
            // The flag only chooses between two modes, e.g. isChannelized=true gives Channelized
            // and false gives MultiChannel; this constructor never yields None.
            RecordingChannelizedMode = isChannelized ? RecordingChannelizedMode.Channelized : RecordingChannelizedMode.MultiChannel;
            SelfActiveAudioDevice = lastSocketObject.GetDeviceOf(userName);
        }

        /// <summary>
        /// Used when there is no recording context: file name is empty and channel mode Undefined.
        /// </summary>
        protected ComplianceRequestBase(string c9ReferenceNumber, 
                                        string vcId, 
                                        string vcinstId, 
                                        string usId, 
                                        string version, 
                                        bool opusVad, 
                                        bool isRecorded, 
                                        string userName, 
                                        string buttonLabel, 
                                        SocketObject lastSocketObject, 
                                        TState state,
                                        ComplianceRequestReason requestReason,
                                        IGatewayService gatewayService,
                                        ILogService logService,
                                        IRefreshLoginService refreshLoginService,
                                        ICallComplianceListener listener)
        {
            UserName = userName;
            PreviousSocketObject = lastSocketObject;
            CurrentSocketObject = lastSocketObject;
            CurrentState = state;
            PreviousState = state;
            C9ReferenceNumber = c9ReferenceNumber;
            VcId = vcId;
            VcInstId = vcinstId;
            UsID = usId;
            Version = version;
            OpusVad = opusVad;
            IsRecorded = isRecorded;
            ComplianceRequestReason = requestReason;
            GatewayService = gatewayService;
            LogService = logService;
            RefreshLoginService = refreshLoginService;
            Listener = listener;
            ButtonLabel = buttonLabel;
            MeCurrentSession = lastSocketObject?.Sessions.MatchUserSession(userName);

            // An empty string rather than null marks the absence of a recording file for this
            // form.
            RecordingFileName = string.Empty;
            // None here separates a request with no recording context from the second
            // constructor's false flag, which maps to MultiChannel instead.
            RecordingChannelizedMode = RecordingChannelizedMode.None;
            SelfActiveAudioDevice = lastSocketObject.GetDeviceOf(userName);
        }

        /// <summary>
        /// The services travel with every request, so the service base can reach them through the
        /// request alone, e.g. CreateCall uses request.GatewayService to push the new UI call id.
        /// </summary>
        public ILogService LogService { get; }
        public IGatewayService GatewayService { get; }
        public IRefreshLoginService RefreshLoginService { get; }
        public ICallComplianceListener Listener { get; }

        /// <summary>
        /// In the single-snapshot constructors both socket properties hold the same object.
        /// </summary>
        public SocketObject PreviousSocketObject { get; }
        public SocketObject CurrentSocketObject { get; }
        public TState PreviousState { get; }
        public TState CurrentState { get; }
        /// <summary>
        /// Used by the service base as the CallDictionary key, so every request with the same value
        /// is routed to the same live call.
        /// </summary>
        public string C9ReferenceNumber { get; }
        public string UserName { get; }
        public string VcId { get; }
        public string VcInstId { get; }
        public string UsID { get; }
        public string RecordingFileName { get; }
        public string Version { get; }
        public bool OpusVad { get; }
        public bool IsRecorded { get; }
        public RecordingChannelizedMode RecordingChannelizedMode { get; }
        public string ButtonLabel { get; }
        /// <summary>
        /// Null when the socket passed to the constructor was null, because of the null-conditional
        /// access at construction.
        /// </summary>
        public Session MeCurrentSession { get; }
        /// <summary>
        /// The only property with a setter, so derived requests may replace the device resolved at
        /// construction.
        /// </summary>
        public AudioDeviceTarget SelfActiveAudioDevice { get; protected set; }
        /// <summary>
        /// Also written into the fatal log entry of SanityCheckHasError, so a dropped request can
        /// be traced to what triggered it.
        /// </summary>
        public ComplianceRequestReason ComplianceRequestReason { get; }

        /// <summary>
        /// True means the request must be dropped; Process in the service base returns without
        /// touching any call.
        /// </summary>
        public virtual bool SanityCheckHasError()
        {
            // Only the current socket is checked; in the single-snapshot constructors previous and
            // current are the same object, so this one check covers both.
            if(CurrentSocketObject == null)
            {
                // Logged at Fatal level with reason, reference number and user name attached as
                // properties, since the request is dropped with no other trace.
                new LogEventBuilder(LogService).Message($"The socket object is <NULL> in the compliance request")
                                                .Property("ComplianceRequestReason", ComplianceRequestReason.ToString())
                                                .Property("c9Ref", C9ReferenceNumber)
                                                .Property("UserName", UserName)
                                                .Fatal();
                // Returning true makes the caller discard the request before any call lookup or
                // creation.
                return true;
            }
            // A non-null current socket is the only condition the base class enforces; derived
            // requests can override to add checks.
            return false;
        }
    }
}
