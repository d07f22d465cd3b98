// Stands in for C9UIAutomation.Elements.ILegacyDataGridElement, which the parts name but do not hold: written from its implementers and callers.
namespace C9UIAutomation.Elements
{
    public interface ILegacyDataGridElement : IElement
    {
        bool HasScrolledToBottom { get; }
        bool HasScrolledToTop { get; }
        void ScrollDown();
        void ScrollPageDown();
        void ScrollPageUp();
        void ScrollUp();
    }
}
