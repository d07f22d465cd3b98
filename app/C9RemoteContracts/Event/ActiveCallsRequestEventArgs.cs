// Stands in for ActiveCallsRequestEventArgs, which no part holds: what the remote controllers raise with
// ActiveCallsRequestEvent, as their callers fill and read it.
using System;
using DrariRia.Dto;

namespace C9RemoteContracts.Event
{
    public class ActiveCallsRequestEventArgs : EventArgs
    {
        public ActiveStatusRequest ActiveStatusRequest { get; set; }
    }
}
