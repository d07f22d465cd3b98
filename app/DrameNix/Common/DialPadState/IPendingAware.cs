/*
 * Read-only flag telling whether the item is pending.
 */
namespace DrameNix.Common.DialPadState
{
    public interface IPendingAware
    {
        bool IsPending { get; }
    }
}
