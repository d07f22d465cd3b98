/*
 * Models the cloud dial tone settings panel and hands out its controls: the registration status,
 * the primary line, the auto hold and Outlook search toggles, and the digit timer list. Per-line
 * registration entries are reached through GetLineRegistrationBase, which builds a separate page
 * object for one line number.
 */
namespace C9UIAutomation.PageObjects
{
    using C9UIAutomation.Elements;

    public class CloudDialToneSettingsPageBase : CommonSettingsPage
    {
        internal CloudDialToneSettingsPageBase(IWindowElement windowElement)
            : base(windowElement)
        {
            try
            {
                Element = WaitCreateElement<IElement>(Locate.ByAutomationId("CloudDialToneSettingsPanel"));
            }
            catch
            {
                // A missing panel does not throw here. The page object is still built with a null
                // Element, so callers can test Element to see whether the panel was found.
                Element = null;
            }
        }

        internal ITextElement GetRegistrationStatusText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("CloudDialToneSettingsPageRegistrationStatus", ReferenceType.Relative));
        }

        public IComboBoxElement GetPrimaryLineComboBox()
        {
            return WaitCreateElement<IComboBoxElement>(Locate.ByAutomationId("CloudDialToneSettingsPagePrimaryLineComboBox", ReferenceType.Relative));
        }

        internal IToggleButtonElement GetAutoHoldToggleButton()
        {
            return WaitCreateElement<IToggleButtonElement>(Locate.ByAutomationId("CloudDialToneSettingsPageAutoHoldToggleButton", ReferenceType.Relative));
        }

        internal IToggleButtonElement GetOutlookSearchToggleButton()
        {
            return WaitCreateElement<IToggleButtonElement>(Locate.ByAutomationId("CloudDialToneSettingsPageOutlookSearchToggleButton", ReferenceType.Relative));
        }

        internal IComboBoxElement GetDigitTimerComboBoxList()
        {
            return WaitCreateElement<IComboBoxElement>(Locate.ByAutomationId("DigitTimerSelection", ReferenceType.Relative));
        }

        internal CloudDialToneLineRegistrationBase GetLineRegistrationBase(string lineNumber)
        {
            // Each call builds a new object and runs a fresh search, which throws if no entry
            // matches lineNumber.
            return new CloudDialToneLineRegistrationBase(WindowElement, lineNumber);
        }
    }
}
