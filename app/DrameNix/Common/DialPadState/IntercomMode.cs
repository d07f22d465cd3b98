/*
 * Intercom modes, from None through channel, request, talk, dynamic and monitored variants.
 */
namespace DrameNix.Common.DialPadState
{
    public enum IntercomMode
    {
        None,
        ChannelOnly,
        ChannelAndMic,
        Request,
        Talk,
        Outgoing,
        AutoAnswer,
        Dynamic,
        TalkListen,
        Monitored
    }
}
