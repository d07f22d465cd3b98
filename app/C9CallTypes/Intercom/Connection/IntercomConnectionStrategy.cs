using C9CallTypes.Intercom.Contracts;
using C9CallTypes.Intercom.Contracts.Connection;
using C9Logging.Contracts;
using MineTra.Contracts;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using C9StateMachine;
using QuabeVia.Components.DialBoard.ConnectionStrategy;

namespace C9CallTypes.Intercom.Connection
{
    /// <summary>
    /// Strategy for intercom requests: connects, switches or releases the intercom connection of
    /// the button.
    /// </summary>
    public class IntercomConnectionStrategy : ConnectionStrategyBase<IntercomConnectionRequest, IntercomConnectionResult>
    {
        private readonly IConnectionStore _connectionStore;
        private readonly IAudioDeviceManager _audioDeviceManager;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly ILogService _logService;

        public IntercomConnectionStrategy(IConnectionStore connectionStore,
            IAudioDeviceManager audioDeviceManager,
            IUserPreferenceCacheService userPreferenceCacheService,
            ILogService logService)
            : base(audioDeviceManager)
        {
            _connectionStore = connectionStore;
            _audioDeviceManager = audioDeviceManager;
            _userPreferenceCacheService = userPreferenceCacheService;
            _logService = logService;
        }

        /// <summary>
        /// Must match the StrategyType of IntercomConnectionRequest so requests are routed to this
        /// strategy.
        /// </summary>
        public override ConnectionStrategyType StrategyType
        {
            get
            {
                return ConnectionStrategyType.IntercomRequest;
            }
        }

        /// <summary>
        /// Disconnect and the release modes release the button's connection. A press or click on a
        /// connection already on the target device releases it (a latch), on another device it
        /// switches; any other mode connects, with the mic only for auto answer.
        /// </summary>
        public override IntercomConnectionResult Execute(IntercomConnectionRequest request)
        {
            var result = new IntercomConnectionResult();
            var mode = request.InvokeMode;
            var device = request.TargetDevice ?? _audioDeviceManager.GetTargetDevice(CallType.Intercom);
            var release = mode is IntercomInvokeMode.Disconnect or IntercomInvokeMode.Release or IntercomInvokeMode.Released;
            var toggles = mode is IntercomInvokeMode.ReceiveOnly or IntercomInvokeMode.ConjugateDevice or IntercomInvokeMode.Click;
            var talk = mode is IntercomInvokeMode.AutoAnswer or IntercomInvokeMode.IntercomAutoAnswer;
            result.ToConnect = ReleaseSwitchOrConnect(_connectionStore, result, request.Source, device, release, toggles,
                talk ? IntercomMode.TalkListen : IntercomMode.ChannelOnly);
            return result;
        }

        /// <summary>
        /// The press handling of the intercom strategies: a release, or a toggle on the device the
        /// source's connection is already on, releases it; with no device the request fails; else the
        /// connection opens on the device in the given mode (switching off another device), and is returned.
        /// </summary>
        internal static IIntercomConnection ReleaseSwitchOrConnect(IConnectionStore connectionStore, ConnectionResultBase result,
            IConnectionUnderlying source, AudioDeviceTarget device, bool release, bool toggle, IntercomMode connectMode)
        {
            var current = connectionStore.Match<IntercomConnection>(source.C9RefNum);
            result.Outcome = ConnectionResultOutcome.Success;

            if (release || (toggle && current != null && current.Device == device))
            {
                if (current != null)
                {
                    connectionStore.RemoveConnection(current);
                    result.ToRelease.Add(current);
                }
            }
            else if (device == AudioDeviceTarget.None)
            {
                result.Outcome = ConnectionResultOutcome.Failed;
            }
            else if (current == null || current.Device != device)
            {
                if (current != null)
                {
                    connectionStore.RemoveConnection(current);
                    result.IsSwitchingDevice = true;
                }

                return connectionStore.CreateIntercomConnection(device, source, connectMode);
            }

            return null;
        }
    }
}
