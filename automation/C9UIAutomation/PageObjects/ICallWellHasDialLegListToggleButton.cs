// Stands in for C9UIAutomation.PageObjects.ICallWellHasDialLegListToggleButton, which the parts name but do not hold: written from its implementers and callers.
namespace C9UIAutomation.PageObjects
{
    public interface ICallWellHasDialLegListToggleButton : ICallWellContentPage
    {
    }
}
