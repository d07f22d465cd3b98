/*
 * Dial pad item with a settable InPages flag.
 */
namespace DrameNix.Common.DialPadState
{
    public interface IPaginationAware : IDialPadItem
    {
        bool InPages { get; set; }
    }
}
