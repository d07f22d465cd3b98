/*
 * Page object for choosing a call type, built on ChainablePage from the window alone.
 * GetCallTypeList finds the list, and the other two getters search under an element passed in,
 * such as an item of that list, for its name text and radio button.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class CreateButtonCallTypePageBase : ChainablePage
    {
        #region Constructors
        public CreateButtonCallTypePageBase(IWindowElement windowElement) : base(windowElement)
        {
        }
        #endregion

        #region Fields and Methods
        internal IListBoxElement GetCallTypeList()
        {
            return WaitCreateElement<IListBoxElement>(Locate.ByAutomationId("CreateButtonPageCallTypeList"));
        }

        /// <summary>
        /// Passing rootElement limits the search to the given element, so the same automation ID
        /// can be found once per item.
        /// </summary>
        internal ITextElement GetCallTypeNameText(IElement element)
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("CreateButtonPageCallTypeText", rootElement: element));
        }

        internal IRadioButtonElement GetCallTypeRadioButton(IElement element)
        {
            return WaitCreateElement<IRadioButtonElement>(Locate.ByAutomationId("CreateButtonPageCallTypeRadioButton", rootElement: element));
        }
        #endregion
    }
}
