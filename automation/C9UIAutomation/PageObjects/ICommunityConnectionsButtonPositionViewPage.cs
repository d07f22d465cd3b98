/*
 * The page-picker view that places a connection's button. Select a page by its label or by its
 * number, chaining the calls, then Add, which returns a bool, or Close. HasButtonLabel and
 * DoneButtonEnabled can be read to check the view's state first.
 */
namespace C9UIAutomation.PageObjects
{
    public interface ICommunityConnectionsButtonPositionViewPage
    {
        ICommunityConnectionsButtonPositionViewPage SelectPage(string page);
        ICommunityConnectionsButtonPositionViewPage SelectPage(int pageNumber);
        bool HasButtonLabel { get; }
        bool DoneButtonEnabled { get; }
        bool Add();
        void Close();
    }
}
