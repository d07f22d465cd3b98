/*
 * Kinds of call buttons; None is the default value 0, and the rest count up in the order they are
 * declared.
 */
namespace DrameNix.Common
{
    public enum CallButtonType
    {
        None,
        ShoutDown,
        RingDown,
        Intercom,
        Group,
        Hoot,
        Category,
        Extension,
        SpeedDial,
        GoToPage,
        Function,
        Separator
    }
}
