/*
 * Item with a settable ForceLatched flag.
 */
namespace DrameNix.Common.DialPadState
{
    public interface IForceLatchable
    {
        bool ForceLatched { get; set; }
    }
}
