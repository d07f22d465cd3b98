// Stands in for ICtiHeartbeatService, which no part holds: the CTI websocket heartbeat that the
// websocket sender feeds with its connection state and the pongs it receives (CtiHeartbeatService).
using C9RemoteContracts.Model;

namespace QuabeVia.Components.RemoteControl.Services
{
    public interface ICtiHeartbeatService
    {
        void OnConnectionStateChanged(ConnectionState newState);

        void OnPongReceived(string correlationId);
    }
}
