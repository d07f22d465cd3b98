using C9CallTypes.Intercom.Contracts;
using C9CallTypes.Intercom.Contracts.Connection;
using C9Logging.Contracts;
using MineTra.Contracts;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using QuabeVia.Components.DialBoard.ConnectionStrategy;

namespace C9CallTypes.Intercom.Connection
{
    /// <summary>
    /// Strategy for SIP dynamic intercom requests: connects, switches or drops the dynamic
    /// intercom call.
    /// </summary>
    public class SipDynamicIntercomConnectionStrategy : ConnectionStrategyBase<SipDynamicIntercomConnectionRequest, SipDynamicIntercomConnectionResult>
    {
        private readonly IConnectionStore _connectionStore;
        private readonly IAudioDeviceManager _audioDeviceManager;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;

        public SipDynamicIntercomConnectionStrategy(IConnectionStore connectionStore,
            IAudioDeviceManager audioDeviceManager,
            IUserPreferenceCacheService userPreferenceCacheService)
            : base(audioDeviceManager)
        {
            _connectionStore = connectionStore;
            _audioDeviceManager = audioDeviceManager;
            _userPreferenceCacheService = userPreferenceCacheService;
        }

        /// <summary>
        /// Must equal the request's StrategyType so the two are paired.
        /// </summary>
        public override ConnectionStrategyType StrategyType
        {
            get
            {
                return ConnectionStrategyType.SipDynamicIntercomRequest;
            }
        }

        /// <summary>
        /// Dropping, cancelling and disconnecting release the call's connection, and so does a
        /// toggle on the device it is already on; a toggle on another device switches. Any other
        /// mode connects: auto answer with the mic (Talk), the rest as a dynamic call.
        /// </summary>
        public override SipDynamicIntercomConnectionResult Execute(SipDynamicIntercomConnectionRequest request)
        {
            var result = new SipDynamicIntercomConnectionResult();
            var mode = request.InvokeMode;
            var device = request.TargetDevice ?? _audioDeviceManager.GetTargetDevice(CallType.Intercom);
            var release = mode is IntercomInvokeMode.DropOrPower or IntercomInvokeMode.Cancel or IntercomInvokeMode.Disconnect
                or IntercomInvokeMode.DisconnectAll or IntercomInvokeMode.Release;
            var talk = mode is IntercomInvokeMode.AutoAnswer or IntercomInvokeMode.IntercomAutoAnswer;
            result.ToConnect = IntercomConnectionStrategy.ReleaseSwitchOrConnect(_connectionStore, result, request.Source, device,
                release, mode == IntercomInvokeMode.Toggle, talk ? IntercomMode.Talk : IntercomMode.Dynamic);
            return result;
        }
    }
}
