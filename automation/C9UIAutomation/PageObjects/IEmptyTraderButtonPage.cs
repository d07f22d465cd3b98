/*
 * An empty trader button with a context menu that exposes the tooltip of its plus text.
 */
namespace C9UIAutomation.PageObjects
{
    public interface IEmptyTraderButtonPage : ITraderButtonPage, IPageWithButtonContextMenu, IPageBase
    {
        string GetEmptyButtonPlusTextToolTip();
    }
}
