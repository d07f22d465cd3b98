// Stands in for C9UIAutomation.Elements.IListItemElement, which the parts name but do not hold: written from its implementers and callers.
namespace C9UIAutomation.Elements
{
    public interface IListItemElement : IElement
    {
        void Click();
    }
}
