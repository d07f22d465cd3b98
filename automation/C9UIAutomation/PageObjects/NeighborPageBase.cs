/*
 * Wraps one neighbour entry whose element the caller supplies, offering its toggle, its remove
 * button and its name text through relative locators.
 */
namespace C9UIAutomation.PageObjects
{
    using C9UIAutomation.Elements;

    public class NeighborPageBase : PageBase
    {
        /// <summary>
        /// Nothing is searched here; the passed element is stored as Element and later used by the
        /// getters.
        /// </summary>
        internal NeighborPageBase(IWindowElement windowElement, IElement element)
            : base(windowElement)
        {
            Element = element;
        }

        internal IToggleButtonElement GetNeighborToggle()
        {
            return WaitCreateElement<IToggleButtonElement>(Locate.ByAutomationId("NeighborToggle", ReferenceType.Relative));
        }

        internal IButtonElement GetRemoveNeigborButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("RemoveNeighbor", ReferenceType.Relative));
        }

        internal ITextElement GetNeighborNameText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("NeighborName", ReferenceType.Relative));
        }
    }
}
