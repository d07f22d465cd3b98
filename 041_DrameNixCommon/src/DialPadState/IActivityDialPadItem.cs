/*
 * A dial pad item that reports whether it can be added into an activity.
 */
using MineTra.Contracts;

namespace DrameNix.Common.DialPadState
{
    public interface IActivityDialPadItem : IDialPadItem
    {
        bool CanAddIntoActivity { get; }
    }
}
