// Stands in for MessageMultiLine, which no part holds: one titled section of a multi-line dialog
// message; the senders pass a list of them to the message dialog as JSON.
using System.Collections.Generic;

namespace DrameNix.Common.Components.RemoteControl.Dialog
{
    public class MessageMultiLine
    {
        public string Title { get; set; }

        public List<MessageBoldAndNormalFont> Messages { get; set; } = new List<MessageBoldAndNormalFont>();
    }
}
