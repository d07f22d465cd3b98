/*
 * Settable Priority flag with property change notification.
 */
using System.ComponentModel;

namespace DrameNix.Common.DialPadState
{
    public interface IPriority: INotifyPropertyChanged
    {
        bool Priority { get; set; }
    }
}
