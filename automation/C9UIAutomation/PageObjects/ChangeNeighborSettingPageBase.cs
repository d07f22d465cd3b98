/*
 * Binds a page object to the trader window content while it shows the change-neighbor-setting
 * view, and offers finders for that view's next button, suppress-prompt check box and
 * enable-neighbor toggle. The constructor sets the page element by an absolute search, while the
 * finders use relative references.
 */
using DrameNix.Common.Automation;
using C9UIAutomation.Elements;
using System;
using System.Threading;

namespace C9UIAutomation.PageObjects
{
    public class ChangeNeighborSettingPageBase : PageBase, IChangeNeighborSettingPageBase
    {

        internal ChangeNeighborSettingPageBase(IWindowElement windowElement)
           : base(windowElement)
        {
            // Find the main window
            var until = DateTime.Now.Add(TimeSpan.FromSeconds(10));
            // Polls for up to ten seconds. The loop ends once an element is found whose item type
            // converts to ChangeNeighborSettingView, or when the deadline passes.
            do
            {
                try
                {
                    this.Element = WaitCreateElement<IElement>(Locate.ByAutomationId("TraderWindowContent", ReferenceType.Absolute));
                }
                catch (Exception)
                {
                    // A failed lookup is swallowed and retried after a 100 ms pause. A lookup that
                    // returns an element of the wrong view repeats with no pause.
                    Thread.Sleep(100);
                }
            } while (DateTime.Now < until && (null == this.Element || this.Element.ItemType.ToTraderWindowContentType() !=
                                              TraderWindowContentType.ChangeNeighborSettingView));

            // Throws only when no lookup ever succeeded. An element of another view type still
            // held at the deadline is kept.
            if (null == this.Element)
            {
                throw new Exception("Could not locate the Trader window content");
            }
        }

        internal IButtonElement GetNextButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("ChangeNeighborSettingNextButton", ReferenceType.Relative));
        }
        internal ICheckBoxElement GetSuppressPromptCheckBox()
        {
            return WaitCreateElement<ICheckBoxElement>(Locate.ByAutomationId("ChangeNeighborSettingSuppressPromptCheckBox", ReferenceType.Relative));
        }
        internal IToggleButtonElement GetEnableNeighborToggleButton()
        {
            return WaitCreateElement<IToggleButtonElement>(Locate.ByAutomationId("ChangeNeighborSettingEnableNeighborToggleButton", ReferenceType.Relative));
        }
    }
}
