/*
 * Declares a view model that raises property changes and offers a subscribe command.
 */
using System.ComponentModel;
using System.Windows.Input;

namespace C9CallTypes.AudioBroadcast.Contracts
{
    public interface IBroadcastViewModel : INotifyPropertyChanged
    {
        ICommand SubscribeCommand { get; }
    }
}
