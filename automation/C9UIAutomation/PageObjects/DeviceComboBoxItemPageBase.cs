/*
 * Wraps one item of an audio device combo box, supplied by the caller, and reads the item's device
 * name text through a relative locator.
 */
namespace C9UIAutomation.PageObjects
{
    using C9UIAutomation.Elements;

    public class DeviceComboBoxItemPageBase : PageBase
    {
        internal DeviceComboBoxItemPageBase(IWindowElement windowElement, IElement element)
            : base(windowElement)
        {
            this.Element = element;
        }

        internal ITextElement GetDeviceText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("AudioDevicesSettingsPageDeviceDropDownText", ReferenceType.Relative));
        }
    }
}
