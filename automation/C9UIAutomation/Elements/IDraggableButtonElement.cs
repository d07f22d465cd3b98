// Stands in for C9UIAutomation.Elements.IDraggableButtonElement, which the parts name but do not hold: written from its implementers and callers.
namespace C9UIAutomation.Elements
{
    public interface IDraggableButtonElement : IButtonElement
    {
        void DragAndDrop(IElement element);
        void DragAndHold(IElement element);
    }
}
