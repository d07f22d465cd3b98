/*
 * A settable force-latch flag, which IButtonStore.IsLatchingEnforced also takes as an argument.
 */
namespace DrameNix.Common.DialPadState
{
    public interface IForceLatchable
    {
        bool ForceLatched { get; set; }
    }
}
