// Stands in for C9UIAutomation.Elements.ITabItemElement, which the parts name but do not hold: written from its implementers and callers.
namespace C9UIAutomation.Elements
{
    public interface ITabItemElement : IElement
    {
        bool IsSelected { get; }
        void Select();
    }
}
