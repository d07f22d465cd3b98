/*
 * Relative or absolute reference mode for an action.
 */
namespace C9UIAutomation.Elements
{
    public enum ReferenceType
    {
        Relative,
        Absolute
    }
}
