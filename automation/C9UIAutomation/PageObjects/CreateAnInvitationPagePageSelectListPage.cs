/*
 * Handles the page picker of the create-invitation screen. GetPageList opens the picker, waits for
 * its list and returns each entry's name and enabled state, and SelectPage picks an entry by exact
 * name. Scrolling goes through a vertical scroll bar looked up when the page object is built,
 * which may be absent.
 */
using C9UIAutomation.Elements;
using System;
using System.Collections.Generic;
using System.Linq;

namespace C9UIAutomation.PageObjects
{
    public class CreateAnInvitationPagePageSelectListPage : CreateAnInvitationPagePageSelectListPageBase, ICreateAnInvitationPagePageSelectListPage
    {
        private IVerticalScrollBarElement VerticalScrollBar { get; }

        public CreateAnInvitationPagePageSelectListPage(IWindowElement windowElement, IElement element) :
            base(windowElement, element)
        {
            // If the scroll bar cannot be found within 10 seconds, or the lookup fails in any
            // other way, it is left null and every scroll method then does nothing.
            try
            {
                VerticalScrollBar = new VerticalScrollBarElement( Locate.ByClassName("VerticalScrollBar", ReferenceType.Relative, element), 10000);
            }
            catch
            {
                VerticalScrollBar = null;
            }
        }

        public void ScrollUp()
        {
            VerticalScrollBar?.ScrollUp();
        }

        public void ScrollPageUp()
        {
            VerticalScrollBar?.ScrollPageUp();
        }

        public void ScrollDown()
        {
            VerticalScrollBar?.ScrollDown();
        }

        public void ScrollPageDown()
        {
            VerticalScrollBar?.ScrollPageDown();
        }

        public void ScrollToTop()
        {
            VerticalScrollBar?.ScrollToTop();
        }

        public void ScrollToBottom()
        {
            VerticalScrollBar?.ScrollToBottom();
        }

        public void SelectPage(string pageName)
        {
            System.Threading.Thread.Sleep(500);

            // Entries are matched on their exact Name after a 500 ms pause; no match throws.
            var success = PageSelectList().TrySelectItem(el => el.Name == pageName);

            if (!success)
            {
                throw new Exception($"Could not find {pageName} within the page select list");
            }
        }

        public List<IPageSelectPanel> GetPageList(bool listOnlyEnabled = false)
        {
            GetPageSelectButton().Click();
            System.Threading.Thread.Sleep(500);
            WaitForPageSelectListToLoad();
            // Each entry becomes a PageSelectPanel. With listOnlyEnabled true, disabled entries
            // are dropped, so entries A (enabled) and B (disabled) give only A.
            return PageSelectList().GetItems().Select(el => (IPageSelectPanel)new PageSelectPanel
            {
                Name = el.Name,
                IsEnabled = el.IsEnabled
            }).Where(el => !listOnlyEnabled || el.IsEnabled).ToList();
        }

        private void WaitForPageSelectListToLoad()
        {
            var timeout = DateTime.UtcNow.Add(TimeSpan.FromMilliseconds(3000));
            // Polls every 100 ms for up to 3 seconds. The check after the loop makes the decision,
            // so a context that appears right at the deadline still passes.
            while (!HasPageSelectContext() && DateTime.UtcNow < timeout)
            {
                System.Threading.Thread.Sleep(100);
            }

            if (!HasPageSelectContext())
            {
                throw new Exception("Could not find Page element");
            }
        }
    }

    /// <summary>
    /// Plain value holder for one picker entry as returned by GetPageList.
    /// </summary>
    public class PageSelectPanel : IPageSelectPanel
    {
        public string Name { get; set; }
        public bool IsEnabled { get; set; }
    }
}
