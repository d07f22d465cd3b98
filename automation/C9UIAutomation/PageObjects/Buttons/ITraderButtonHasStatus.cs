// Stands in for C9UIAutomation.PageObjects.Buttons.ITraderButtonHasStatus, which the parts name but do not hold: written from its implementers and callers.
namespace C9UIAutomation.PageObjects.Buttons
{
    public interface ITraderButtonHasStatus
    {
    }
}
