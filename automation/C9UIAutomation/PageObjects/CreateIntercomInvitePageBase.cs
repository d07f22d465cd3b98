/*
 * Page object for one entry of an intercom invite tree, wrapping a caller-supplied element.
 * Getters find the invite check box, expander toggle, content element, invitee name and user count
 * by automation ID. GetTreeViewElement returns the entry itself typed as a tree view.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class CreateIntercomInvitePageBase : PageBase
    {
        #region Constructors
        /// <summary>
        /// The constructor is internal, so instances can only be created from within this assembly
        /// or a friend assembly.
        /// </summary>
        internal CreateIntercomInvitePageBase(IWindowElement windowElement, IElement element) : base(windowElement,element)
        {
        }
        #endregion

        #region Fields and Methods
        internal ICheckBoxElement GetCheckBox()
        {
            return WaitCreateElement<ICheckBoxElement>(Locate.ByAutomationId("InviteCheckBox"));
        }

        public IToggleButtonElement GetExpanderButton()
        {
            return WaitCreateElement<IToggleButtonElement>(Locate.ByAutomationId("Expander"));
        }

        public ITreeViewElement GetTreeViewElement()
        {
            // Locates by the page's own Element rather than by an ID, so the result is that same
            // element viewed as an ITreeViewElement.
            return WaitCreateElement<ITreeViewElement>(Locate.ByElement(Element));
        }

        public IElement GetContentElement()
        {
            return WaitCreateElement<IElement>(Locate.ByAutomationId("InviteItem"));
        }
        public ITextElement GetNameText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("InviteeName"));
        }
        public ITextElement GetMemberCountText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("NumberOfUsers"));
        }
        #endregion
    }
}
