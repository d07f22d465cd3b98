/*
 * The three positions a function key can occupy: left, middle and right.
 */
namespace QuabeVia.Components.Settings.CloudHub
{
    public enum FunctionKeyPositionEnum
    {
        Left,
        Middle,
        Right
    }
}
