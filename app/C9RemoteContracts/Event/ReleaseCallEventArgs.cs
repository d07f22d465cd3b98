// Stands in for ReleaseCallEventArgs, which no part holds: what the remote controllers raise with
// ReleaseCallEvent, as their callers fill and read it.
using System;
using DrariRia.Dto;

namespace C9RemoteContracts.Event
{
    public class ReleaseCallEventArgs : EventArgs
    {
        public ReleaseCall ReleaseCall { get; set; }
    }
}
