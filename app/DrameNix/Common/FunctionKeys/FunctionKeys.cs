/*
 * Positions of the three function keys: left, middle and right.
 */
namespace DrameNix.Common.FunctionKeys {
    public enum FunctionKeys {
        Left,
        Middle,
        Right
    }
}
