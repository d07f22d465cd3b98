/*
 * Exposes the call type of an item.
 */
using MineTra.Contracts;

namespace DrameNix.Common.DialPadState
{
    public interface ICallType
    {
        CallType CallType { get; }
    }
}
