/*
 * A dial pad item with a settable flag for whether it is in pages.
 */
namespace DrameNix.Common.DialPadState
{
    public interface IPaginationAware : IDialPadItem
    {
        bool InPages { get; set; }
    }
}
