using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using Prism.Mvvm;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;

namespace DrameNix.Common.CallWell
{
    /// <summary>
    /// Common items shared between the dial pad, active calls and recents list items
    /// this allows us to have a common base for moving between the list and the dialpad to be able to call 
    /// the associate telephony functions
    /// </summary>
    public interface ICallWellDialPadItem : INotifyPropertyChanged
    
    {
        /// <summary>
        /// The active traderdialpad service for this item
        /// </summary>
        ITraderDialPadService TraderDialPadService { get; }

        /// <summary>
        /// Called when the dial pad is closed
        /// </summary>
        void OnClose(bool fromC9Device);


        /// <summary>
        /// Open the dialpad with this item from recents/active calls
        /// </summary>
        /// <param name="actionResult">action result</param>
        /// <param name="allConnections">The Current connection</param>
        Task OnOpen(IDialPadActionResult actionResult, IList<IConnection> allConnections);


        /// <summary>
        /// Called by the dialpad to pump in any call connection data that
        /// needs to be set.
        /// </summary>
        /// <param name="actionResult"></param>
        void OnSync(IDialPadActionResult actionResult);
        
        /// <summary>
        /// Reset
        /// </summary>
        void Reset();

        /// <summary>
        /// Sets the dialpad state when 
        /// </summary>
        /// <param name="openPosition"></param>
        /// <param name="actionResult"></param>
        void SetDialPadState(MineTra.Contracts.AudioDeviceTarget openPosition, 
            IDialPadActionResult actionResult);
    }
}
