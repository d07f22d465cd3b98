/*
 * Represents a chosen share target with its name and a Remove action.
 */
namespace C9UIAutomation.PageObjects
{
    public interface IShareTargetSelectedItemPage : IPageBase
    {
        string GetName();
        void Remove();
    }
}
