/*
 * A live connection list row that can be clicked, double-clicked or context-clicked and has add
 * and remove buttons. The generic form adds Cache(), which returns a typed snapshot of the row.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public interface ICommunityConnectionsListItemPage
    {
        void ClickAddButton();
        /// <summary>
        /// ClickAddButton returns nothing, while Add returns the button-position view for the next
        /// step.
        /// </summary>
        ICommunityConnectionsButtonPositionViewPage Add();
        void ClickRemoveButton();
        bool HasAddButton { get; }
        bool AddButtonEnabled { get; }
        bool HasRemoveButton { get; }
        bool RemoveButtonEnabled { get; }

        void Click();
        void DoubleClick();
        void ContextClick();
    }

    /// <summary>
    /// T is constrained to ICommunityConnectionsListItemCache, so Cache() yields the row's specific
    /// snapshot type.
    /// </summary>
    public interface ICommunityConnectionsListItemPage<T> : ICommunityConnectionsListItemPage
        where T : ICommunityConnectionsListItemCache
    {
        T Cache();
    }
}
