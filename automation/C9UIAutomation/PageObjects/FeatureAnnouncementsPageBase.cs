/*
 * Models the feature announcements page with its Close, Next, Previous and Done buttons and body
 * text, each found with a relative locator after the constructor locates the page.
 */
namespace C9UIAutomation.PageObjects
{
    using C9UIAutomation.Elements;

    public class FeatureAnnouncementsPageBase : PageBase
    {
        /// <summary>
        /// The constructor is protected, so only derived classes create this page. The page lookup
        /// is not wrapped in a try, unlike the one in CloudDialToneSettingsPageBase.
        /// </summary>
        protected FeatureAnnouncementsPageBase(IWindowElement windowElement)
            : base(windowElement)
        {
            this.Element = WaitCreateElement<IElement>(Locate.ByAutomationId("FeatureAnnouncementsPage"));
        }

        internal IButtonElement GetCloseButton()
        {
            return this.WaitCreateElement<IButtonElement>(Locate.ByAutomationId("FeatureAnnouncementsPageCloseButton", ReferenceType.Relative));
        }

        internal IButtonElement GetNextButton()
        {
            return this.WaitCreateElement<IButtonElement>(Locate.ByAutomationId("FeatureAnnouncementsPageNextButton", ReferenceType.Relative));
        }

        internal IButtonElement GetPreviousButton()
        {
            return this.WaitCreateElement<IButtonElement>(Locate.ByAutomationId("FeatureAnnouncementsPagePreviousButton", ReferenceType.Relative));
        }

        internal IButtonElement GetDoneButton()
        {
            return this.WaitCreateElement<IButtonElement>(Locate.ByAutomationId("FeatureAnnouncementsPageDoneButton", ReferenceType.Relative));
        }

        internal ITextElement GetBodyText()
        {
            return this.WaitCreateElement<ITextElement>(Locate.ByAutomationId("FeatureAnnouncementsPageText", ReferenceType.Relative));
        }
    }
}
