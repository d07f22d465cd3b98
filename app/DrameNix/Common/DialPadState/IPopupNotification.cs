/*
 * Prioritised item with a flag that allows popup notifications.
 */
namespace DrameNix.Common.DialPadState
{
    public interface IPopupNotification: IPriority
    {
        bool AllowPopupNotification { get; set; }
    }
}
