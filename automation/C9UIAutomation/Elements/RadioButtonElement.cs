/*
 * Radio button whose Click hides the base one: it clicks, then polls IsSelected through
 * Utils.IsTrueBeforeTimeOut.
 */
using DrameNix.Common.Automation;

namespace C9UIAutomation.Elements
{
    public class RadioButtonElement : Element, IRadioButtonElement
    {
        public RadioButtonElement(Locator locator, int timeOutMilliSeconds = Element.DEFAULT_TIMEOUT_MILLISECONDS) : base(locator, timeOutMilliSeconds) { }

        public new void Click()
        {
            base.Click();
            // The wait's result is discarded, so Click returns normally even if the button never
            // reports selected.
            Utils.IsTrueBeforeTimeOut(() => IsSelected, 10000, 100); // tells us we are done
        }
    }
}
