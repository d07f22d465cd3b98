/*
 * Locates the dialog's parts by automation id. The constructor anchors the page on the
 * MessageDialog element, found by absolute reference. The getters find the step element and its
 * Next, Previous and Close buttons, and each call runs a new WaitCreateElement lookup rather than
 * reusing a stored element.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class ChainablePageBase : PageBase
    {
        internal ChainablePageBase(IWindowElement windowElement) : base(windowElement)
        {
            Element = WaitCreateElement<IElement>(
                Locate.ByAutomationId("MessageDialog", ReferenceType.Absolute)
            );
        }

        #region Elements
        /// <summary>
        /// ChainablePage reads ItemType from this element to tell which step is showing.
        /// </summary>
        internal IElement GetChainablePageElement()
        {
            return WaitCreateElement<IElement>(
                Locate
                    .ByAutomationId("ChainablePage")
            );
        }
        internal IButtonElement GetNextButton()
        {
            return WaitCreateElement<IButtonElement>(
                Locate
                    .ByAutomationId("ChainablePageNextButton"));
        }

        internal IButtonElement GetPreviousButton()
        {
            return WaitCreateElement<IButtonElement>(
                Locate
                    .ByAutomationId("ChainablePagePreviousButton"));
        }

        internal IButtonElement GetCloseButton()
        {
            return WaitCreateElement<IButtonElement>(
                Locate
                    .ByAutomationId("ChainablePageCloseButton"));
        }
        #endregion
    }
}
