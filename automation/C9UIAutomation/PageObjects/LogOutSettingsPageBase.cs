/*
 * Models the exit confirmation view, found by its ExitApplicationView class name, and exposes its
 * Yes and No buttons. Unlike CloudDialToneSettingsPageBase, its constructor has no try around the
 * lookup.
 */
namespace C9UIAutomation.PageObjects
{
    using C9UIAutomation.Elements;

    public class LogOutSettingsPageBase : CommonSettingsPage
    {
        public LogOutSettingsPageBase(IWindowElement windowElement)
            : base(windowElement)
        {
            Element = WaitCreateElement<IElement>(Locate.ByClassName("ExitApplicationView"));
        }

        internal IButtonElement GetYesButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("ExitApplicationYesButton", ReferenceType.Relative));
        }

        internal IButtonElement GetNoButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("ExitApplicationNoButton", ReferenceType.Relative));
        }
    }
}
