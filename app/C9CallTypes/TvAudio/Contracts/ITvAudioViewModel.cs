/*
 * A TV audio source treated as a connection with an id, hardware press handling and invocation,
 * plus a settable subscription flag.
 */
namespace C9CallTypes.TvAudio.Contracts {
    using C9CallTypes.Composite.Contracts;
    using DrameNix.Common.DialPadState;
    using DrameNix.Common.DialPadState.CallConnections;
    using DrameNix.Common.DialPadState.CloudHub.Packet;

    public interface ITvAudioViewModel
        : IConnectionUnderlying,
        IIdSpecific,
        IHardwareButtonPressAware,
        IInvokable<CompositeInvokeMode> {
        bool Subscribed { get; set; }
    }
}
