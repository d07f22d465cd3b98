// Stands in for C9UIAutomation.Elements.ITreeViewElement, which the parts name but do not hold: written from its implementers and callers.
using System.Windows.Automation;
namespace C9UIAutomation.Elements
{
    public interface ITreeViewElement : IElementList<ITreeViewItemElement>
    {
        bool HasScrolledToBottom { get; }
        void ScrollToTop();
        void ScrollVertical(ScrollAmount amount);
        bool VerticallyScrollable { get; }
    }
}
