// Stands in for C9Automation.Tools.IDuplicatable, which the parts name but do not hold: written from its callers.
namespace C9Automation.Tools
{
    /// <summary>
    /// A type that hands back a deep copy of itself.
    /// </summary>
    public interface IDuplicatable<out T>
    {
        T Duplicate();
    }
}
