/*
 * Top-level window with keyboard input and the transform and window patterns; it redeclares
 * InputMode with new, which hides the one from IElement.
 */
using C9UIAutomation.PageObjects;

namespace C9UIAutomation.Elements
{
    public interface IWindowElement : IElement, IAutomationElement, IKeyable, IWindowAutomationElement, IElementHasSynchronizedInputPattern, IElementHasTransformPattern, IElementHasWindowPattern
    {
        new InputMode InputMode { get; set; }
    }
}
