/*
 * Declares a confirmation child window with a label, OK and Cancel commands, and a settable IsOpen
 * flag, and it raises property change notifications.
 */
using DrameNix.Common.Components.Core;
using System.ComponentModel;
using System.Windows.Input;

namespace QuabeVia.Components.Community.ConnectionInvite
{
    public interface IIntercomConfirmationViewModel : IChildWindowViewModel, INotifyPropertyChanged
    {
        string Label { get; set; }

        ICommand OkCommand { get; }

        ICommand CancelCommand { get; }

        bool IsOpen { get; set; }
    }
}
