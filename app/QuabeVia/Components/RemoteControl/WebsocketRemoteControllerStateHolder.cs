/*
 * Holds the CTI websocket connection state as a bindable property; SetProperty raises
 * PropertyChanged only when the assigned value differs from the current one.
 */
using C9Logging.Contracts;

using C9RemoteContracts;
using C9RemoteContracts.Model;

using Prism.Mvvm;

namespace QuabeVia.Components.RemoteControl
{
    public class WebsocketRemoteControllerStateHolder: BindableBase, IRemoteControllerStateHolder
    {
        private ConnectionState _ctiWebsocketConnectionState;
        public ConnectionState CTIWebsocketConnectionState
        {
            get { return _ctiWebsocketConnectionState; }
            set { SetProperty(ref _ctiWebsocketConnectionState, value); }
        }
    }
}
