using System;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class FeatureAnnouncementsPage : FeatureAnnouncementsPageBase, IFeatureAnnouncementsPage
    {
        public FeatureAnnouncementsPage(IWindowElement windowElement)
            : base(windowElement)
        {
        }

        //Closes the feature announcement window
        public void Close()
        {
            GetCloseButton().Click();
        }

        //Clicks on the next button
        public void ClickNextButton()
        {
            GetNextButton().Click();
        }

        //clicks on previous button
        public void ClickPreviousButton()
        {
            GetPreviousButton().Click();
        }

        //Clicks on Done button
        public void ClickDoneButton()
        {
            GetDoneButton().Click();
        }

        //Clicks on Close button
        public void ClickCloseButton()
        {
            // Moves the pointer onto the window first, before clicking Close.
            Element.MoveToElement();
            GetCloseButton().Click();
        }

        // lets you get the description of feature announcement page
        public string GetDescription()
        {
            return GetBodyText().Text;
        }

        //checks if Done button is displayed
        public bool IsDoneButtonDisplayed()
        {
            // Any lookup failure, such as the button being absent, counts as not displayed.
            try
            {
                return GetDoneButton().Displayed;
            }
            catch (Exception)
            {
                return false;
            }
        }

        //checks if close button is diplayed
        public bool IsCloseButtonDisplayed()
        {
            try
            {
                return GetCloseButton().Displayed;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
