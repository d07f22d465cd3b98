using MineTra.Contracts;

namespace DrameNix.Common.Events
{
    /// <summary>
    /// Immutable payload; the CallId is what toast close events use to match this call.
    /// </summary>
    public class IncomingCallInfo
    {
        public IncomingCallInfo(CallType callType, string callId, string label, string content, bool popUpEnabled, bool isActionable)
        {
            CallType = callType;
            CallId = callId;
            Label = label;
            Content = content;
            PopUpEnabled = popUpEnabled;
            IsActionable = isActionable;
        }

        /// <summary>
        /// PopUpEnabled and IsActionable are fixed once the payload is built.
        /// </summary>
        public bool PopUpEnabled { get; }

        public bool IsActionable { get; }

        /// <summary>
        /// Type of call - Emergency, Group, Private, Ring Down, etc.
        /// </summary>
        public CallType CallType { get; }

        /// <summary>
        /// Unique identifier between all incoming calls
        /// </summary>
        public string CallId { get; }

        /// <summary>
        /// compact header text
        /// </summary>
        public string Label { get; }

        /// <summary>
        /// detail call information for balloon display
        /// </summary>
        public string Content { get; }
    }
}
