/*
 * Drives a trader button's context panel: opening it, getting it and closing it. Opening clicks
 * the button element and then polls until a panel page can be built and shows as displayed. That
 * page is a generic TraderButtonContextPanelPage which is swapped for the subclass that matches
 * the panel type. Closing clicks the button again and waits for the panel to go away.
 * GetContextMenu and CloseContextMenu both throw if the panel is not open to begin with.
 */
using System;
using DrameNix.Common;
using DrameNix.Common.Automation;
using DrameNix.Common.FunctionKeys;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class TraderButtonContextButtonPage : TraderButtonContextButtonPageBase, ITraderButtonContextButtonPage
    {
        public TraderButtonContextButtonPage(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }

        public bool IsContextPanelOpened()
        {
            return TryGetContextPanelElement(out var element) && element != null && element.Displayed;
        }

        public ITraderButtonContextPanelPage OpenContextMenu()
        {
            // Opening uses MouseClick, while CloseContextMenu uses Click on the same element.
            CreateElement<IButtonElement>(Locate.ByElement(Element)).MouseClick();

            ITraderButtonContextPanelPage contextMenu = null;

            if (!Utils.IsTrueBeforeTimeOut(() =>
            {
                // While the panel is still appearing, building the page or reading IsDisplayed can
                // throw. Such failures count as not yet open, so polling goes on every 100 until
                // 5000 have passed.
                try
                {
                    contextMenu = new TraderButtonContextPanelPage(WindowElement).GetContextPanelPage();
                    return contextMenu.IsDisplayed;
                }
                catch (Exception)
                {
                    return false;
                }
            }, 5000, 100))
            {
                throw new Exception("The context menu did not open");
            }

            // The panel page is assigned inside the lambda, so this check guards against the poll
            // succeeding without that assignment having been kept.
            if (contextMenu == null)
            {
                throw new Exception("The context menu did not open");
            }

            return contextMenu;
        }

        public ITraderButtonContextPanelPage GetContextMenu()
        {
            if (IsContextPanelOpened())
            {
                return new TraderButtonContextPanelPage(WindowElement).GetContextPanelPage();
            }

            throw new Exception("the context panel is not opened");
        }

        public ITraderButtonContextButtonPage CloseContextMenu()
        {
            if (!IsContextPanelOpened())
            {
                throw new Exception("the context panel is not opened");
            }

            CreateElement<IButtonElement>(Locate.ByElement(Element)).Click();

            // Polls IsContextPanelOpened every 100 until it returns false or 5000 pass. If the
            // panel is still shown after that, the method throws.
            if (!Utils.IsFalseBeforeTimeOut(IsContextPanelOpened, 5000, 100))
            {
                throw new Exception("The context menu did not close");
            }

            return this;
        }
    }
}
