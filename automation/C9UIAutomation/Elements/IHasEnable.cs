/*
 * Read-only enabled flag for elements that can be disabled.
 */
namespace C9UIAutomation.Elements
{
    public interface IHasEnable
    {
        bool Enabled { get; }
    }
}
