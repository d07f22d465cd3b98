/*
 * Scroll access for each axis: whether it scrolls, the current position and the visible size.
 * Commands scroll by amount or by percent, and shortcuts jump to the top or the bottom.
 */
using System.Windows.Automation;
using System.Windows;

namespace C9UIAutomation.Elements
{
    public interface IElementHasScrollPattern
    {
        bool HorizontallyScrollable { get; }
        double HorizontalScrollPercent { get; }
        double HorizontalViewSize { get; }

        bool VerticallyScrollable { get; }
        double VerticalScrollPercent { get; }
        double VerticalViewSize { get; }

        bool HasScrolledToTop { get; }
        bool HasScrolledToBottom { get; }

        void Scroll(ScrollAmount horizontalAmount, ScrollAmount verticalAmount);
        void ScrollHorizontal(ScrollAmount amount);
        void ScrollVertical(ScrollAmount amount);
        /// <summary>
        /// In the UI Automation scroll pattern, percentages run from 0 to 100, and -1 leaves that
        /// axis unchanged.
        /// </summary>
        void SetScrollPercent(double horizontalPercent, double verticalPercent);

        void ScrollToTop();
        void ScrollToBottom();
    }
}
