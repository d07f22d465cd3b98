/*
 * The feature announcements dialog, with next, previous, done and close buttons, a check for
 * whether Done is displayed, and the current description.
 */
namespace C9UIAutomation.PageObjects
{
    public interface IFeatureAnnouncementsPage
    {
        void Close();
        void ClickNextButton();
        void ClickPreviousButton();
        void ClickDoneButton();
        void ClickCloseButton();
        
        bool IsDoneButtonDisplayed();
        string GetDescription();
    }
}
