/*
 * Contract for a confirmation child window: a label, OK and Cancel commands, and a settable open
 * flag.
 */
using DrameNix.Common.Components.Core;
using System.ComponentModel;
using System.Windows.Input;

namespace C9CallTypes.Intercom.Wpf.IntercomInvite
{
    public interface IIntercomConfirmationViewModel : IChildWindowViewModel, INotifyPropertyChanged
    {
        string Label { get; set; }
        ICommand OkCommand { get; }
        ICommand CancelCommand { get; }
        bool IsOpen { get; set; }
    }
}
