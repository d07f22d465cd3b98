/*
 * Vertical scroll bar that pages up or down until the int-cast Value equals the bar's minimum or
 * maximum.
 */
namespace C9UIAutomation.Elements
{
    public class VerticalScrollBarElement : ScrollBarElement, IVerticalScrollBarElement
    {
        public VerticalScrollBarElement(Locator locator, int timeOutMilliSeconds = Element.DEFAULT_TIMEOUT_MILLISECONDS) : base(locator, timeOutMilliSeconds) { }

        public void ScrollToTop()
        {
            // Steps with ScrollPageUp rather than the horizontal bar's ScrollLeft, and has no step
            // cap.
            while (!IsValueMinimum)
            {
                ScrollPageUp();
            }
        }

        public void ScrollToBottom()
        {
            while (!IsValueMaximum)
            {
                ScrollPageDown();
            }
        }
    }
}
