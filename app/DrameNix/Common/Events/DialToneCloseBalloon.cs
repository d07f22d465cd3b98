using Prism.Events;

namespace DrameNix.Common.Events
{
    /// <summary>
    /// This class will trigger when the Dial Tone balloon is closed
    /// </summary>
    public class DialToneCloseBalloon : PubSubEvent<string> { }
}
