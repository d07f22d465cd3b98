// Stands in for C9UIAutomation.PageObjects.SettingsPages.INeighborPage, which the parts name but do not hold: written from its implementers and callers.
namespace C9UIAutomation.PageObjects.SettingsPages
{
    public interface INeighborPage
    {
        string NeighborName { get; }
    }
}
