// Stands in for C9UIAutomation.Elements.IListBoxElement, which the parts name but do not hold: written from its implementers and callers.
using System.Collections.Generic;
using System.Windows.Automation;
namespace C9UIAutomation.Elements
{
    public interface IListBoxElement : IElementList<IListBoxItemElement>
    {
        T GetSelectedElement<T>() where T : IElement;
        IEnumerable<T> GetSelectedElements<T>() where T : IElement;
        bool HasScrolledToBottom { get; }
        bool HasScrolledToTop { get; }
        void ScrollVertical(ScrollAmount amount);
        bool VerticallyScrollable { get; }
    }
}
