/*
 * Binds a page object to the trader window content while it shows the set-touch view, and offers
 * finders for that view's next button and touch-mode toggle. The constructor sets the page element
 * by an absolute search, while the finders use relative references.
 */
using DrameNix.Common.Automation;
using C9UIAutomation.Elements;
using System;
using System.Threading;

namespace C9UIAutomation.PageObjects
{
    public class SetTouchModePageBase : PageBase, ISetTouchModePageBase
    {
        internal SetTouchModePageBase(IWindowElement windowElement)
            : base(windowElement)
        {
            // Find the main window
            var until = DateTime.Now.Add(TimeSpan.FromSeconds(10));
            // Retries for up to ten seconds, until the found element's item type converts to
            // SetTouchingView or the deadline passes.
            do
            {
                try
                {
                    this.Element = WaitCreateElement<IElement>(Locate.ByAutomationId("TraderWindowContent", ReferenceType.Absolute));
                }
                catch (Exception)
                {
                    // Lookup failures are caught and retried after a 100 ms pause. A wrong-view
                    // result loops again without waiting.
                    Thread.Sleep(100);
                }
            } while (DateTime.Now < until && (null == this.Element || this.Element.ItemType.ToTraderWindowContentType() !=
                                              TraderWindowContentType.SetTouchingView));

            // Only the absence of any element throws. An element of the wrong view still held at
            // the deadline is kept.
            if (null == this.Element)
            {
                throw new Exception("Could not locate the Trader window content");
            }
        }
        internal IButtonElement GetNextButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("SetTouchNextButton", ReferenceType.Relative));
        }

        internal IToggleButtonElement GetEnableTouchModeToggleButton()
        {
            return WaitCreateElement<IToggleButtonElement>(Locate.ByAutomationId("SetTouchToggleButton", ReferenceType.Relative));
        }

    }
}
