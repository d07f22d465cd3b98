/*
 * Realize asks a virtualized item to become fully present in the automation tree.
 */
namespace C9UIAutomation.Elements
{
    public interface IElementHasVirtualizedItemPattern
    {
        void Realize();
    }
}
