// Stands in for IDialPadProgressAware, which no part holds: the mark of a call well that shows
// the dial pad's progress, which the back space navigator looks for.
namespace DrameNix.Common.DialPadState
{
    public interface IDialPadProgressAware
    {
    }
}
