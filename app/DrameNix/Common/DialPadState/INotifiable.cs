/*
 * Item with a settable Notified flag.
 */
namespace DrameNix.Common.DialPadState
{
    public interface INotifiable
    {
        bool Notified { get; set; }
    }
}
