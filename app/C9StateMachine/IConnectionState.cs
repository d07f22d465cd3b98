// Stands in for IConnectionState, which no part holds: the state flags that the connection states
// (CdtState, HootState, IntercomState, CallConnectionState, ...) answer for the button lights.
namespace C9StateMachine
{
    public interface IConnectionState
    {
        bool IsConnectionStateOffline { get; }
        bool IsConnectionStateIdle { get; }
        bool IsConnectionStateIBusy { get; }
        bool IsConnectionStateUBusy { get; }
        bool IsConnectionStateAllBusy { get; }
        bool IsConnectionStateRing { get; }
        bool IsConnectionStateRung { get; }
        bool IsConnectionStateIHold { get; }
        bool IsConnectionStateUHold { get; }
    }
}
