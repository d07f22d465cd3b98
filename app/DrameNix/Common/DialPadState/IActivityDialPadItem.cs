/*
 * Dial pad item that says whether it can be added into an activity.
 */
namespace DrameNix.Common.DialPadState
{
    public interface IActivityDialPadItem : IDialPadItem
    {
        bool CanAddIntoActivity { get;}
    }
}
