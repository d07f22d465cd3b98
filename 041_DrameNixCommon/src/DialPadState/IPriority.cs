/*
 * A settable priority flag on an item that raises property change notifications.
 */
using MineTra.Contracts.Gateway.Models;
using System.ComponentModel;

namespace DrameNix.Common.DialPadState
{
    public interface IPriority : INotifyPropertyChanged
    {
        bool Priority { get; set; }
    }
}
