/*
 * Wraps one selected contact chip in the share-contact search, reading its name text and removing
 * it through the chip's own remove button.
 */
using DrameNix.Common.Automation;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class SelectedContactShare : PageBase
    {
        public SelectedContactShare(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }

        internal ITextElement GetNameText()
        {
            return WaitCreateElement<ITextElement>(
                Locate.ByAutomationId("ShareContactSearchChipName")
            );
        }

        internal IButtonElement GetRemoveButton()
        {
            return WaitCreateElement<IButtonElement>(
                Locate.ByAutomationId("ShareContactRemoveSelectedChipButton")
            );
        }

        public string GetName()
        {
            return GetNameText().Text;
        }

        public void Remove()
        {
            // Uses Invoke on the button rather than Click, like the other share-contact actions.
            GetRemoveButton().Invoke();
        }
    }
}
