/*
 * Public entry point for the add-a-contact page, passing its window and root element straight to
 * the shared base.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class CommunityAddAContactPage : CommunityAddAContactPageBase, ICommunityAddAContactPage
    {
        public CommunityAddAContactPage(IWindowElement windowElement, IElement element)
            : base(windowElement, element)
        {
        }
    }
}
