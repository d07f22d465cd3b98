using System.ComponentModel;
using System.Windows.Input;

namespace QuabeVia.Components.Broadcast
{
    public interface IBroadcastViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Command to subscribe to a broadcast.
        /// </summary>
        ICommand SubscribeCommand { get; }
    }
}
