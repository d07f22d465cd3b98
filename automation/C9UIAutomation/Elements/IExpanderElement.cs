// Stands in for C9UIAutomation.Elements.IExpanderElement, which the parts name but do not hold: written from its implementers and callers.
namespace C9UIAutomation.Elements
{
    public interface IExpanderElement : IElement
    {
        void Collapse();
        void Expand();
        bool IsCollapsed { get; }
    }
}
