/*
 * Classifies an incoming call as PBX or Trader.
 */
namespace DrameNix.Common.Events
{
    public enum IncomingCallType
    {
        PBX,
        Trader
    }
}
