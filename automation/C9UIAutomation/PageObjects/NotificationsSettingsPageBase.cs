/*
 * Models the notifications settings panel: the busy notification radio group and ring tone list,
 * the intercom popup toggle, the activity indicator delay list and the preview button. Each is
 * found with a relative locator after the constructor locates the panel.
 */
namespace C9UIAutomation.PageObjects
{
    using C9UIAutomation.Elements;

    public class NotificationsSettingsPageBase : CommonSettingsPage
    {
        public NotificationsSettingsPageBase(IWindowElement windowElement)
            : base(windowElement)
        {
            Element = WaitCreateElement<IElement>(Locate.ByAutomationId("NotificationsSettingsPanel"));
        }

        internal IRadioButtonGroupElement GetBusyNotificationRadioButtonGroup()
        {
            return WaitCreateElement<IRadioButtonGroupElement>(Locate.ByAutomationId("BusyRingSettings", ReferenceType.Relative));
        }

        /// <summary>
        /// Ids here do not match the getter names; for example, the busy ring list is
        /// NotifiOffhkRingToneCmb.
        /// </summary>
        internal IComboBoxElement GetBusyRingComboBoxList()
        {
            return WaitCreateElement<IComboBoxElement>(Locate.ByAutomationId("NotifiOffhkRingToneCmb", ReferenceType.Relative));
        }

        internal IToggleButtonElement GetDynamicIntercomPopupToggleButton()
        {
            return WaitCreateElement<IToggleButtonElement>(Locate.ByAutomationId("NotifiIntercomPopupTgl", ReferenceType.Relative));
        }

        internal IComboBoxElement GetActivityIndicatorDelayComboBoxList()
        {
            return WaitCreateElement<IComboBoxElement>(Locate.ByAutomationId("AudioNotifiActDelayCmb", ReferenceType.Relative));
        }

        /// <summary>
        /// Builds a new ActivityIndicatorDelaysPageBase around an element the caller passes, with
        /// no search of its own. It shares this page's WindowElement.
        /// </summary>
        internal ActivityIndicatorDelaysPageBase GetActivityIndicatorDelayPageBase(IElement element)
        {
            return new ActivityIndicatorDelaysPageBase(WindowElement, element);
        }

        internal IButtonElement GetPreviewButtonElement()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("AudioNotifSpkPlayCircleBtnOffhk", ReferenceType.Relative));
        }
    }
}
