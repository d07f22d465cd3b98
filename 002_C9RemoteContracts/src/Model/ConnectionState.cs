// Stands in for the remote controllers' ConnectionState, which no part holds: the states of the
// remote control web socket as its adapter, controllers and settings page name them.
namespace C9RemoteContracts.Model
{
    public enum ConnectionState
    {
        Disconnected,
        Connecting,
        Connected,
        ConnectedAndReady,
        Established,
        FailedAuthentication,
        Disconnecting,
        Closing,
        Closed
    }
}
