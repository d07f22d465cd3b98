namespace DrameNix.Common.DialPadState.Models {
    /// <summary>
    /// Adds peer-to-peer and gateway lone talker flags to the intercom button model.
    /// </summary>
    public interface IIntercomViewModel : IIntercomViewModelBase, ISymphonyRemoteInvokable<IntercomInvokeMode> {
        bool IsP2P { get; }
        bool IsGatewayLoneTalker { get; }
    }
}
