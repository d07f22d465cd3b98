/*
 * A priority item with a settable flag that allows popup notifications.
 */
namespace DrameNix.Common.DialPadState
{
    public interface IPopupNotification : IPriority
    {
        bool AllowPopupNotification { get; set; }
    }
}
