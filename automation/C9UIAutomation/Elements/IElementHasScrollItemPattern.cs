/*
 * Asks the element's container to scroll this element into view.
 */
namespace C9UIAutomation.Elements
{
    public interface IElementHasScrollItemPattern
    {
        void ScrollIntoView();
    }
}
