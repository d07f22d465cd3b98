/*
 * Gives access to a button's context menu: open it, get it, check whether it is open, or
 * context-click; ITraderButtonPage inherits these.
 */
namespace C9UIAutomation.PageObjects
{
    public interface IPageWithButtonContextMenu
    {
        bool IsContextPanelOpened();

        ITraderButtonContextPanelPage OpenContextMenu();
        ITraderButtonContextPanelPage GetContextMenu();

        void ContextClick();
    }
}
