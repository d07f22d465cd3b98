/*
 * Holds the current left/right search action and whether search result toggling is allowed.
 */
namespace DrameNix.Common.DialPadState
{
    public interface IMultiActionSearchToggle
    {
        LeftRightSearchActions CurrentLRSearchAction { get; set; }

        bool CanSearchResultToggle { get; }
    }
}
