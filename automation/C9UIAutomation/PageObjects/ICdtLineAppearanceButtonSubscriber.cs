/*
 * A read-only view of a line-appearance button subscriber that exposes only its Name.
 */
namespace C9UIAutomation.PageObjects
{
    public interface ICdtLineAppearanceButtonSubscriber
    {
        string Name { get; }
    }
}
