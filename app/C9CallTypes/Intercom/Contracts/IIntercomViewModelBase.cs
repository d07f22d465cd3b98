/*
 * Combines what an intercom dial pad button must support: button, state and activity behaviour,
 * forced latching, invocation by IntercomInvokeMode, and hardware presses. It also exposes its
 * intercom type and state, how incoming calls are received, click handling, mute settings, and the
 * users under global mic mute.
 */
namespace C9CallTypes.Intercom.Contracts {
    using DrameNix.Common.DialPadState;
    using DrameNix.Common.DialPadState.Models;
    using DrameNix.Common.DialPadState.CallConnections;
    using DrameNix.Common.DialPadState.CloudHub.Packet;
    using C9StateMachine;
    using System.Collections.Generic;
    using System.Windows.Input;

    public interface IIntercomViewModelBase : IButtonDialPadItem 
        , IStateAware
        , IActivityDialPadItem
        , IForceLatchable
        , IInvokable<IntercomInvokeMode>
        , IHardwareButtonPressAware
    {
        ICommand ReleaseCommand { get; }
        IntercomType IntercomType { get; }
        IntercomState State { get; }
        ReceiveCallMode ReceiveCallState { get; }
        ClickHandlerMode ClickHandlerMode { get; }
        bool AllowMute { get; }
        bool IsIntercomMute { get; set; }
        bool IsIntercomMuteExcluded { get; set; }
        List<string> GlobalMicMuteUsers { get; set; }
    }
}
