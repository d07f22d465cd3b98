/*
 * Search result that can toggle between left and right actions; None is the first enum value.
 */
namespace DrameNix.Common.DialPadState
{
    public enum LeftRightSearchActions { None, Left, Right }
    public interface IMultiActionSearchToggle
    {
        LeftRightSearchActions CurrentLRSearchAction { get; set; }
        bool CanSearchResultToggle { get; }
    }
}
