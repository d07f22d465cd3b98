/*
 * Payload that holds a single call id, fixed by the constructor.
 */
namespace DrameNix.Common.Events
{
    public class IncomingCallCloseToastInfo
    {
        public IncomingCallCloseToastInfo(string callId)
        {
            CallId = callId;
        }
        public string CallId { get; }
    }
}
