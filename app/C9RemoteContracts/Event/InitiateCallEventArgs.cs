// Stands in for InitiateCallEventArgs, which no part holds: what the remote controllers raise with
// InitiateCallEvent, as their callers fill and read it.
using System;
using DrariRia.Dto;

namespace C9RemoteContracts.Event
{
    public class InitiateCallEventArgs : EventArgs
    {
        public InitiateCall InitiateCall { get; set; }
    }
}
