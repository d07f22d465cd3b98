/*
 * Page object for one row of a call well's leg list. It wraps the row element it is given and
 * looks up that row's mute toggle, far-end number and name, appearance instance label and leg
 * release button by relative automation id through the inherited WaitCreateElement.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class CallWellLegRowPageBase : PageBase
    {
        public CallWellLegRowPageBase(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }

        /// <summary>
        /// Same automation id as CallWellContentPageBase.GetLeg1MuteToggleButton, looked up here
        /// from a leg row page instead.
        /// </summary>
        internal IToggleButtonElement GetMuteToggleButton()
        {
            return WaitCreateElement<IToggleButtonElement>(
                Locate.ByAutomationId("CallWellLegMuteToggleButton", ReferenceType.Relative));
        }

        internal ITextElement GetFarEndNumberText()
        {
            return WaitCreateElement<ITextElement>(
                Locate.ByAutomationId("LegFarendNumber", ReferenceType.Relative));
        }

        internal ITextElement GetFarEndNameText()
        {
            return WaitCreateElement<ITextElement>(
                Locate.ByAutomationId("LegFarendName", ReferenceType.Relative));
        }

        internal ITextElement GetAppearanceInstanceLabelText()
        {
            return WaitCreateElement<ITextElement>(
                Locate.ByAutomationId("AppearanceInstanceLabel", ReferenceType.Relative));
        }

        internal IButtonElement GetLegReleaseButton()
        {
            return WaitCreateElement<IButtonElement>(
                Locate.ByAutomationId("CallWellLegReleaseButton", ReferenceType.Relative));
        }
    }
}
