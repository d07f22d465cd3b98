namespace DrameNix.Common.DialPadState.Models {
    using DrameNix.Common.DialPadState.CallConnections;
    using DrameNix.Common.DialPadState.CloudHub.Packet;

    /// <summary>
    /// A TV audio source modelled as a connection that hardware buttons can invoke.
    /// </summary>
    public interface ITvAudioViewModel
        : IConnectionUnderlying,
        IIdSpecific,
        IHardwareButtonPressAware,
        IInvokable<CompositeInvokeMode> {
        bool Subscribed { get; set; }
    }
}
