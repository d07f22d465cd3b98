/*
 * Page object for choosing a group, built on ChainablePage from the window alone. GetGroupList
 * finds the list, and the other two getters search under a given element, such as an item of that
 * list, for its name text and radio button.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class CreateButtonSelfGroupPageBase : ChainablePage
    {
        #region Constructors
        public CreateButtonSelfGroupPageBase(IWindowElement windowElement) : base(windowElement)
        {
        }
        #endregion

        #region Fields and Methods
        internal IListBoxElement GetGroupList()
        {
            return WaitCreateElement<IListBoxElement>(Locate.ByAutomationId("CreateButtonPageSelfGroupList"));
        }

        /// <summary>
        /// Rooting the search at element lets the same automation ID be found separately in each
        /// list item.
        /// </summary>
        internal ITextElement GetGroupNameText(IElement element)
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("CreateButtonPageSelfGroupName", rootElement: element));
        }

        internal IRadioButtonElement GetGroupButton(IElement element)
        {
            return WaitCreateElement<IRadioButtonElement>(Locate.ByAutomationId("CreateButtonPageSelfGroupButton", rootElement: element));
        }
        #endregion
    }
}
