/*
 * Declares a dial pad item that the trader dial pad service opens and closes. OnOpen is
 * asynchronous and receives the action result and all connections. OnClose takes a flag saying
 * where the close came from.
 */
using System.ComponentModel;
using System.Threading.Tasks;
using MineTra.Contracts;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;

namespace DrameNix.Common.CallWell
{
    public interface ICallWellDialPadItem : INotifyPropertyChanged
    {
        ITraderDialPadService TraderDialPadService { get; }
        void OnClose(bool fromC9Device);
        Task OnOpen(IDialPadActionResult actionResult, System.Collections.Generic.IList<IConnection> allConnections);
        void OnSync(IDialPadActionResult actionResult);
        void Reset();
        void SetDialPadState(AudioDeviceTarget openPosition, IDialPadActionResult actionResult);
    }
}
