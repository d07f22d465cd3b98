/*
 * Vertical scrolling by a single step or by a page, in either direction.
 */
namespace C9UIAutomation.Elements
{
    public interface IScrollableVertical
    {
        void ScrollUp();
        void ScrollPageUp();

        void ScrollDown();
        void ScrollPageDown();
    }
}
