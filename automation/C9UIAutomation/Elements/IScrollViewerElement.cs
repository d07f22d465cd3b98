/*
 * Scroll container for both axes; ScrollToShowElement scrolls so that a given element comes into
 * view.
 */
using System.Windows.Automation;

namespace C9UIAutomation.Elements
{
    public interface IScrollViewerElement : IElement, IAutomationElement, IScrollable, IScrollableHorizontal, IScrollableVertical, IElementHasScrollPattern, IElementHasSynchronizedInputPattern
    {
        void ScrollToShowElement(IElement element);
    }
}
