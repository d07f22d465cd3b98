/*
 * Base for settings pages, offering the shared close button and a check for the settings page
 * element.
 */
namespace C9UIAutomation.PageObjects
{
    using C9UIAutomation.Elements;

    public class CommonSettingsPageBase : PageBase
    {
        public CommonSettingsPageBase(IWindowElement windowElement)
            : base(windowElement)
        {
        }

        internal IButtonElement GetCloseButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("SettingsCloseBlk", ReferenceType.Relative));
        }

        /// <summary>
        /// Reports presence through the bool result. Its locator is not relative, unlike the close
        /// button's.
        /// </summary>
        internal bool TryLocateSettingsPageElement(out IElement element)
        {
            return TryCreateElement(Locate.ByAutomationId("SettingsPage"), out element);
        }
    }
}
