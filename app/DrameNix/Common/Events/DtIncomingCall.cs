/*
 * Prism event carrying a DialToneIncomingCallInfo, which keeps the values given to its constructor
 * and turns them into labelled display lines.
 */
using Prism.Events;

namespace DrameNix.Common.Events
{
    /// <summary>
    /// This class let you know when the Dial Tone has an incoming call.
    /// </summary>
    public class DtIncomingCall : PubSubEvent<DialToneIncomingCallInfo> { }

    public class DialToneIncomingCallInfo
    {
        public DialToneIncomingCallInfo(string callId, string extension, string callerName, string callerNumber, string buttonLabel, bool popUpEnabled)
        {
            CallId = callId;
            Extension = extension;
            CallerName = callerName;
            CallerNumber = callerNumber;
            ButtonLabel = buttonLabel;
            PopUpEnabled = popUpEnabled;
        }

        public bool PopUpEnabled { get; set; }

        public string Extension { get; }
        /// <summary>
        /// Caller name, number and button label are private and reach other code only through the
        /// labelled text properties below; PopUpEnabled is the one value that can change after
        /// construction.
        /// </summary>
        private string CallerName { get; }
        private string CallerNumber { get; }
        private string ButtonLabel { get; }
        public string CallId { get; }

        /// <summary>
        /// Each text is a fixed prefix joined to a value, e.g. ButtonLabel "Desk 4" gives "Incoming
        /// Call for Desk 4"; a null value leaves only the prefix.
        /// </summary>
        public string HeaderText => "Incoming Call for " + ButtonLabel;
        public string ExtensionText => "Extension: " + Extension;
        public string CallerText => "Caller: " + CallerName;
        public string NumberText => "Telephone: " + CallerNumber;
    }
}
