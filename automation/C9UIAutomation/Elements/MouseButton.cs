/*
 * Mouse buttons that an input action can use.
 */
namespace C9UIAutomation.Elements
{
    public enum MouseButton
    {
        Left,
        Middle,
        Right,
        X
    }
}
