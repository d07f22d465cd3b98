/*
 * Page object for one block of a multi-line message. It takes an existing element as its root
 * instead of searching for one. It finds the title by identifier and yields one
 * MultiLineMessageLinePageBase per item of the list built from that root element.
 */
using System.Collections.Generic;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    /// <summary>
    /// Represents the page object to control multi line message dialog window.
    /// </summary>
    public class MultiLineMessagePageBase : PageBase
    {
        internal MultiLineMessagePageBase(IWindowElement windowElement, IElement element)
            : base(windowElement)
        {
            Element = element;
        }

        internal ITextElement GetTitleText()
        {
            return this.WaitCreateElement<ITextElement>(Locate.ByAutomationId("MultiLineMessageDialogTitleText"));
        }


        internal IElementList<IElement> GetLineList()
        {
            // The list is located by the root element itself rather than by an identifier.
            return this.WaitCreateElementList<IElement>(Locate.ByElement(Element));
        }

        internal MultiLineMessageLinePageBase GetMultiLineMessageLinePageBase(IElement element)
        {
            return new MultiLineMessageLinePageBase(WindowElement, element);
        }

        internal IEnumerable<MultiLineMessageLinePageBase> GetMultiLineMessageLines()
        {
            foreach (var element in GetLineList().GetItems())
            {
                yield return GetMultiLineMessageLinePageBase(element);
            }
        }
    }
}
