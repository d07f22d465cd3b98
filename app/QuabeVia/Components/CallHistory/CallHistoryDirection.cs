// Stands in for CallHistoryDirection, which no part holds: the direction part of a call history
// entry's type ("<kind>_<direction>"), with the members that CallHistoryExtensions names.
namespace QuabeVia.Components.CallHistory
{
    public enum CallHistoryDirection
    {
        Incoming,
        IncomingMissed,
        Outgoing,
        OutgoingMissed,
        OutgoingFailed,
        OutgoingBusy
    }
}
