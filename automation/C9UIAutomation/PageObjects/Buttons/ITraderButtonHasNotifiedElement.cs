// Stands in for C9UIAutomation.PageObjects.Buttons.ITraderButtonHasNotifiedElement, which the parts name but do not hold: written from its implementers and callers.
namespace C9UIAutomation.PageObjects.Buttons
{
    public interface ITraderButtonHasNotifiedElement
    {
    }
}
