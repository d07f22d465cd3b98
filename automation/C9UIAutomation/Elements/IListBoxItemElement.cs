// Stands in for C9UIAutomation.Elements.IListBoxItemElement, which the parts name but do not hold: written from its implementers and callers.
namespace C9UIAutomation.Elements
{
    public interface IListBoxItemElement : IElement
    {
        void Click();
        bool IsSelected { get; }
        void ScrollIntoView();
        void Select();
    }
}
