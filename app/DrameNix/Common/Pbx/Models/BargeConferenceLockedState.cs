/*
 * Three lock states; None is zero and the default.
 */
namespace DrameNix.Common.Pbx.Models
{
    public enum BargeConferenceLockedState
    {
        None,
        Locked,
        Unlocked
    }
}
