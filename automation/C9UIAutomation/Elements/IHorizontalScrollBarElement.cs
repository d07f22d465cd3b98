/*
 * Horizontal scroll bar: the scroll bar value members, plus left and right stepping and jumps to
 * either end.
 */
using System.Windows.Automation;

namespace C9UIAutomation.Elements
{
    public interface IHorizontalScrollBarElement : IScrollBarElement, IKeyable, IScrollBarAutomationElement, IElementHasRangeValuePattern, IElementHasSynchronizedInputPattern, IScrollableHorizontal

    {
        void ScrollToFarLeft();
        void ScrollToFarRight();
    }
}
