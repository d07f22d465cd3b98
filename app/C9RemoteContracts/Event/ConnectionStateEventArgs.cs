// Stands in for ConnectionStateEventArgs, which no part holds: what the remote controllers raise with
// ConnectionStateEvent, as their callers fill and read it.
using System;
using C9RemoteContracts.Model;

namespace C9RemoteContracts.Event
{
    public class ConnectionStateEventArgs : EventArgs
    {
        public ConnectionState ConnectionState { get; set; }
    }
}
