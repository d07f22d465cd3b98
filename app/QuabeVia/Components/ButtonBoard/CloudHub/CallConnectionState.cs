/*
 * Settable connection flags that all start false. The conversions in ConnectionStateExtensions set
 * at most one of them.
 */
using C9StateMachine;

namespace QuabeVia.Components.ButtonBoard.CloudHub
{
    public class CallConnectionState : IConnectionState
    {
        public bool IsConnectionStateOffline { get; set; }

        public bool IsConnectionStateIdle { get; set; }

        public bool IsConnectionStateIBusy { get; set; }

        public bool IsConnectionStateUBusy { get; set; }

        public bool IsConnectionStateAllBusy { get; set; }

        public bool IsConnectionStateRung { get; set; }

        public bool IsConnectionStateRing { get; set; }

        public bool IsConnectionStateIHold { get; set; }

        public bool IsConnectionStateUHold { get; set; }
    }
}
