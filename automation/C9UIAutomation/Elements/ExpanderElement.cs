/*
 * Expander whose Expand hides the base one: it returns at once when already Expanded, otherwise
 * calls Element.Expand and waits for the Expanded state, throwing if it is not reached. Collapsing
 * uses the inherited method.
 */
using System;
using DrameNix.Common.Automation;
using ExpandCollapseState = System.Windows.Automation.ExpandCollapseState;

namespace C9UIAutomation.Elements
{
    public class ExpanderElement : Element, IExpanderElement
    {
        public ExpanderElement(Locator locator, int timeOutMilliSeconds = Element.DEFAULT_TIMEOUT_MILLISECONDS) : base(locator, timeOutMilliSeconds) { }

        public new void Expand()
        {
            if (ExpandCollapseState == ExpandCollapseState.Expanded)
            {
                return;
            }
            
            base.Expand();

            var expanded = Utils.IsTrueBeforeTimeOut(() => ExpandCollapseState == ExpandCollapseState.Expanded, 2000, 100);
            if (!expanded)
            {
                throw new Exception("Could not expand the Expander within 2000 milliseconds");
            }
        }
    }
}
