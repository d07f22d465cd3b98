using System;

namespace C9UIAutomation.Elements
{
    public class ScrollViewerElement : Element, IScrollViewerElement
    {
        public ScrollViewerElement(Locator locator, int timeOutMilliSeconds = Element.DEFAULT_TIMEOUT_MILLISECONDS) : base(locator, timeOutMilliSeconds) { }

        /// <summary>
        /// Scroll to element using the scroll pattern.
        /// </summary>
        /// <param name="element">Scroll to this element</param>
        public void ScrollToShowElement(IElement element)
        {
            // An element larger than the viewport cannot be fully shown by any scroll position.
            if(element.BoundingRectangle.Height > BoundingRectangle.Height 
               || element.BoundingRectangle.Width > BoundingRectangle.Width)
            {
                throw new Exception("Cannot scroll to show element as the element is larger than the ScrollViewer");
            }
            
            // Rebuilds the total content size from the view size percentage, less the visible
            // part: a height of 200 at a view size of 25 gives ceil(200/0.25) - 200 = 600.
            var vertScrollableSize = Math.Ceiling(BoundingRectangle.Height  / (VerticalViewSize / 100.0)) - BoundingRectangle.Height;
            var horzScrollableSize = Math.Ceiling(BoundingRectangle.Width / (HorizontalViewSize / 100.0)) - BoundingRectangle.Width;
            
            // A negative offset scrolls up when the element is above the view, a positive one
            // scrolls down when it is below, and the result is zero when it is already inside.
            var vertCalc = element.BoundingRectangle.Top < BoundingRect.Top 
                ? ((element.BoundingRectangle.Top - BoundingRect.Top)/vertScrollableSize) * 100
                : element.BoundingRectangle.Bottom > BoundingRect.Bottom
                    ? ((element.BoundingRectangle.Bottom - BoundingRect.Bottom) / vertScrollableSize) * 100
                    : 0;
            
            // The same calculation for the horizontal direction, using the left and right edges.
            var horzCalc = element.BoundingRectangle.Left < BoundingRect.Left
                ? ((element.BoundingRectangle.Left - BoundingRect.Left)/horzScrollableSize) * 100
                : element.BoundingRectangle.Right > BoundingRect.Right
                    ? ((element.BoundingRectangle.Right - BoundingRect.Right) / horzScrollableSize) * 100
                    : 0;

            // If we want the ScrollViewer to move, then we need to set the ScrollPercent
            // to the current value + the vert and horz calcs above. Only do this if we 
            // actually have to move
            if (Math.Abs(Math.Round(vertScrollableSize * vertCalc / 100)) > 0 ||
                Math.Abs(Math.Round(horzScrollableSize * horzCalc / 100)) > 0)
            {
                // Adds the needed change to the current percentages: an element 60 px below the
                // view, with 600 px of scrollable height, adds 10 percent.
                SetScrollPercent(HorizontalScrollPercent + horzCalc, VerticalScrollPercent + vertCalc);
            }
        }
    }
}
