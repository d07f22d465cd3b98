// Stands in for ISocketObjectMonitorView, which no part holds: the socket object monitor's window as it
// is registered and injected.
namespace QuabeVia.Components.SocketObjectMonitor
{
    public interface ISocketObjectMonitorView
    {
        ISocketObjectMonitorViewModel ViewModel { get; set; }
    }
}
