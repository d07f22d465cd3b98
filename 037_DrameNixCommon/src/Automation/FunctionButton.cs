/*
 * Button positions numbered 1 to 3; no member is 0, so a default value matches none of them.
 */
namespace DrameNix.Common.Automation
{
    public enum FunctionButton
    {
        Left = 1,

        Middle = 2,

        Right = 3
    }
}
