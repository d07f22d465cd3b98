/*
 * Shared lookup helpers for community list pages: each finds a text or button element by
 * automation ID, optionally under a given root. The Get methods return the element directly, the
 * OrDefault methods turn a failed lookup into null, and HasButtonElement reports only whether the
 * button exists.
 */
using System.Linq;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public abstract class CommunityListPageBase : PageBase
    {
        internal CommunityListPageBase(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }

        public ITextElement GetDataGridTextElement(int index)
        {
            // Lists the DataGridCell elements under Element and takes the zero-based index-th one;
            // ElementAt throws ArgumentOutOfRangeException when index is at or past the cell
            // count. The TextBlock is then searched within that cell.
            var cellElement = WaitCreateElementList<ILegacyDataGridElement>(Locate.ByElement(Element), Locate.ByClassName("DataGridCell", ReferenceType.Relative)).GetItems().ElementAt(index);

            return WaitCreateElement<ITextElement>(Locate.ByClassName("TextBlock", ReferenceType.Relative, cellElement));
        }

        public ITextElement GetTextElement(string id)
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId(id, ReferenceType.Relative));
        }

        public IButtonElement GetButtonElement(string id)
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId(id, ReferenceType.Relative));
        }

        public IButtonElement GetButtonElementOrDefault(string id)
        {
            // Callers pair this with ?. and ?? false, so a missing button reads as false.
            return TryCreateElement(Locate.ByAutomationId(id, ReferenceType.Relative), out IButtonElement element) ? element : null;
        }

        public ITextElement GetTextElement(string id, IElement root)
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId(id, ReferenceType.Relative, root));
        }

        public IButtonElement GetButtonElement(string id, IElement root)
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId(id, ReferenceType.Relative, root));
        }

        public IButtonElement GetButtonElementOrDefault(string id, IElement root)
        {
            return TryCreateElement(Locate.ByAutomationId(id, ReferenceType.Relative, root), out IButtonElement element) ? element : null;
        }

        public bool HasButtonElement(string id)
        {
            return TryCreateElement(Locate.ByAutomationId(id, ReferenceType.Relative), out IButtonElement element);
        }
    }
}
