/*
 * Represents a trader button's context-menu button: open or get the menu, check whether it is
 * open, and close it; CloseContextMenu returns this page for chaining.
 */
namespace C9UIAutomation.PageObjects
{
    public interface ITraderButtonContextButtonPage : IPageBase
    {
        bool IsContextPanelOpened();

        ITraderButtonContextPanelPage OpenContextMenu();
        ITraderButtonContextPanelPage GetContextMenu();

        ITraderButtonContextButtonPage CloseContextMenu();
    }
}
