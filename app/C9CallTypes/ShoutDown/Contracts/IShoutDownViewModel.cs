/*
 * A shout-down dial pad button built from many capabilities. These include local, remote and
 * Symphony invocation by CompositeInvokeMode, recording channelization, remote status tracking and
 * a ShoutDownState button state. It also has a listen-only flag and a signal command.
 */
namespace C9CallTypes.ShoutDown.Contracts {
    using C9CallTypes.Composite.Contracts;
    using DrameNix.Common.DialPadState;
    using DrameNix.Common.DialPadState.CallConnections;
    using DrameNix.Common.DialPadState.CloudHub.Packet;
    using C9StateMachine;
    using System.Windows.Input;

    public interface IShoutDownViewModel
        : IButtonDialPadItem,
        IStateAware,
        IActivityDialPadItem,
        IForceLatchable,
        IInvokable<CompositeInvokeMode>,
        IHardwareButtonPressAware,
        IRecordingChannelizeable,
        IRemoteInvokable<CompositeInvokeMode>,
        IRemoteStatusTracker,
        ISymphonyRemoteInvokable<CompositeInvokeMode>,
        ILogOffActivityAwareButton,
        IButtonState<ShoutDownState>{
        bool IsListenOnly { get; }
        ICommand InvokeSignalCommand { get; }
    }
}
