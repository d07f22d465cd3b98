// Stands in for IRemoteControllerStateHolder, which no part holds: the CTI websocket connection
// state that the remote controllers set and the application settings show
// (009's WebsocketRemoteControllerStateHolder).
using C9RemoteContracts.Model;

namespace C9RemoteContracts
{
    public interface IRemoteControllerStateHolder
    {
        ConnectionState CTIWebsocketConnectionState { get; set; }
    }
}
