// Stands in for MessageBoldAndNormalFont, which no part holds: one line of a MessageMultiLine, a
// bold lead followed by normal text.
namespace DrameNix.Common.Components.RemoteControl.Dialog
{
    public class MessageBoldAndNormalFont
    {
        public string BoldPart { get; set; }

        public string NormalPart { get; set; }
    }
}
