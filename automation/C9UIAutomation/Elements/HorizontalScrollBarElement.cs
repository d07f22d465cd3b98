/*
 * Horizontal scroll bar that steps left or right until the int-cast Value equals the bar's minimum
 * or maximum.
 */
namespace C9UIAutomation.Elements
{
    public class HorizontalScrollBarElement :ScrollBarElement,IHorizontalScrollBarElement
    {
        public HorizontalScrollBarElement(Locator locator, int timeOutMilliSeconds = Element.DEFAULT_TIMEOUT_MILLISECONDS) : base(locator, timeOutMilliSeconds) { }

        public void ScrollToFarLeft()
        {
            
            // No step cap: the loop exits only when Value equals MinimumValue.
            while (!IsValueMinimum)
            {
                ScrollLeft();
            }
        }

        public void ScrollToFarRight()
        {
            while (!IsValueMaximum)
            {
                ScrollRight();
            }
        }
    }
}
