/*
 * Selects a button by label, with index defaulting to 0, and adds the remaining line appearances
 * to a named page.
 */
namespace C9UIAutomation.PageObjects
{
    public interface ITraderEmptyContextPanelPage
    {
        void SelectButton(string buttonLabel, int index = 0);
        void AddRemainingLineApperancesToPage(string pageLabel);
    }
}
