/*
 * Wraps one selected neighbour chip from a search, supplied by the caller, giving its name text
 * (SearchChipName) and its remove button (RemoveChip). The getter names say neighbour while the
 * ids say chip.
 */
namespace C9UIAutomation.PageObjects
{
    using C9UIAutomation.Elements;

    public class NeighborSelectedSearchResultPageBase : PageBase
    {
        internal NeighborSelectedSearchResultPageBase(IWindowElement windowElement, IElement element)
            : base(windowElement)
        {
            Element = element;
        }

        internal ITextElement GetNeighborNameText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("SearchChipName", ReferenceType.Relative));
        }

        internal IButtonElement GetRemoveNeigborButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("RemoveChip", ReferenceType.Relative));
        }
    }
}
