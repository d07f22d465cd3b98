/*
 * A read-only pending flag, which IDialPadItem inherits.
 */
namespace DrameNix.Common.DialPadState
{
    public interface IPendingAware
    {
        bool IsPending { get; }
    }
}
