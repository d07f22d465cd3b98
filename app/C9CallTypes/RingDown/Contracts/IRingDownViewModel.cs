// Stands in for the ring-down button contract that RingDownViewModel implements; callers connect it, invoke it and signal on it.
using System.Windows.Input;
using DrameNix.Common.DialPadState;

namespace C9CallTypes.RingDown.Contracts
{
    public interface IRingDownViewModel : IButtonDialPadItem, IInvokable<RingDownInvokeMode>
    {
        ICommand InvokeSignalCommand { get; }
    }
}
