/*
 * Vertical scroll bar: the scroll bar value members, plus stepping up, down and by page, and jumps
 * to the top or the bottom.
 */
using System.Windows.Automation;

namespace C9UIAutomation.Elements
{
    public interface IVerticalScrollBarElement : IScrollBarElement, IKeyable, IScrollBarAutomationElement, IElementHasRangeValuePattern, IElementHasSynchronizedInputPattern, IScrollableVertical
    {
        void ScrollToTop();
        void ScrollToBottom();
    }
}
