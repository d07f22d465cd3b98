/*
 * Lists three click modes, and Latch is 0, so it is the default value.
 */
namespace C9ButtonBoard.Wpf.Settings
{
    public enum ButtonBoardButtonClickMode
    {
        Latch,
        Mometary,
        Both
    }
}
