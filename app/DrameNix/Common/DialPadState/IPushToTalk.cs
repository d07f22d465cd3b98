/*
 * Item with a settable push-to-talk flag.
 */
namespace DrameNix.Common.DialPadState
{
    public interface IPushToTalk
    {
        bool PushToTalk { get; set; }
    }
}
