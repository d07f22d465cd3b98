/*
 * Drag contract: drop onto a target element, or drag to it and keep holding.
 */
namespace C9UIAutomation.Elements
{
    public interface IDraggable
    {
        void DragAndDrop(IElement element);
        void DragAndHold(IElement element);
    }
}
