/*
 * Wraps one call button element supplied by the caller and exposes its type, read from a child
 * text element.
 */
#region Using Directives

using C9UIAutomation.Elements;

#endregion

namespace C9UIAutomation.PageObjects
{
    public class ButtonBoardSettingsCallButtonPageBase : PageBase
    {
        /// <summary>
        /// Type is taken from the ItemType of the ButtonBoardSettingsTraderButtonText child, not
        /// from Element itself. Each read repeats that lookup.
        /// </summary>
        internal string Type => GetNameText().ItemType;

        internal ButtonBoardSettingsCallButtonPageBase(IWindowElement windowElement, IElement element) : base(windowElement)
        {
            // Element is assigned after calling the one-argument base constructor instead of being
            // passed to the two-argument form.
            Element = element;
        }


        internal ITextElement GetNameText()
        {
            return this.WaitCreateElement<ITextElement>(Locate.ByAutomationId("ButtonBoardSettingsTraderButtonText"));
        }
    }
}
