/*
 * Names pressing and releasing the left and right mouse buttons.
 */
namespace C9UIAutomation.Elements
{
    public enum ElementMouseButtonAction
    {
        LeftUp,
        LeftDown,
        RightUp,
        RightDown
    }
}
