/*
 * One-step scrolling to the left or to the right.
 */
namespace C9UIAutomation.Elements
{
    public interface IScrollableHorizontal
    {
        void ScrollLeft();
        void ScrollRight();
    }
}
