/*
 * An intercom button with remote invocation, plus peer-to-peer and gateway lone-talker flags.
 */
namespace C9CallTypes.Intercom.Contracts {
    using DrameNix.Common.DialPadState;

    public interface IIntercomViewModel : IIntercomViewModelBase, ISymphonyRemoteInvokable<IntercomInvokeMode> {
        bool IsP2P { get; }
        bool IsGatewayLoneTalker { get; }
    }
}
