/*
 * Holds two page objects for click-to-call settings. ClickToCallSettingsPageBase binds to the
 * settings panel and returns its status, primary line, toggles, digit timer and SIP setting
 * fields. ClickToCallLineRegistrationsPageBase binds to the panel of one registered line, found by
 * an id suffix. The settings page builds a registration page on request, passing the line number
 * as that suffix. Both set TimeOutMilliseconds to 20000 before their first lookup.
 */
#region Using Directives

using System;
using C9UIAutomation.Elements;

#endregion

namespace C9UIAutomation.PageObjects
{
    public class ClickToCallLineRegistrationsPageBase : PageBase
    {
        internal ClickToCallLineRegistrationsPageBase(IWindowElement windowElement, string automationIdSuffix) : base(windowElement)
        {
            // Set before the first lookup so the value is already in place when WaitCreateElement
            // runs below.
            TimeOutMilliseconds = 20000;
            try
            {
                // The suffix is appended to a fixed prefix, so line "2001" is looked up as
                // "ClickToCallLineRegistration_2001".
                Element = WaitCreateElement<IElement>(Locate.ByAutomationId("ClickToCallLineRegistration_" + automationIdSuffix, ReferenceType.Absolute, null));
            }
            catch
            {
                // Any failure is replaced by this exception naming the suffix, and the original
                // exception is not kept. The settings page below instead leaves Element null when
                // its panel is missing.
                throw new Exception("Registration line could not be found for number " + automationIdSuffix);
            }
        }

        internal ITextElement GetRegistrationStatusText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("ClickToCallSettingsPageRegisteredLinePanelStatus"));
        }

        internal ITextElement GetRegistrationNumberText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("ClickToCallSettingsPageRegisteredLinePanelNumber"));
        }

        internal ITextElement GetRegistrationNumberOfAppearanceText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("ClickToCallSettingsPageRegisteredLinePanelNumberOfLineAppearance"));
        }
    }

    public class ClickToCallSettingsPageBase : PageBase
    {

        internal ClickToCallSettingsPageBase(IWindowElement windowElement) : base(windowElement)
        {
            TimeOutMilliseconds = 20000;
            try
            {
                Element = WaitCreateElement<IElement>(Locate.ByAutomationId("ClickToCallSettingsPanel", ReferenceType.Absolute, null));
            }
            catch
            {
                // A missing settings panel does not throw; Element is left null.
                Element = null;
            }
        }

        internal ITextElement GetRegistrationStatusText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("ClickToCallSettingsPageRegistrationStatusTextBlock"));
        }

        internal IComboBoxElement GetPrimaryLineComboBoxList()
        {
            return WaitCreateElement<IComboBoxElement>(Locate.ByAutomationId("ClickToCallSettingsPagePrimaryLineComboBox"));
        }

        internal IToggleButtonElement GetAutoHoldToggleButton()
        {
            return WaitCreateElement<IToggleButtonElement>(Locate.ByAutomationId("ClickToCallSettingsPageAutoHoldToggleButton"));
        }

        internal IToggleButtonElement GetOutlookSearchToggleButton()
        {
            return WaitCreateElement<IToggleButtonElement>(Locate.ByAutomationId("ClickToCallSettingsPageOutlookSearchToggleButton"));
        }

        internal IComboBoxElement GetDigitTimerComboBoxList()
        {
            return WaitCreateElement<IComboBoxElement>(Locate.ByAutomationId("DigitTimerSelection"));
        }

        internal ITextElement GetSipSettingProviderText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("ClickToCallSettingsPageSipSettingProviderTextBlock"));
        }

        internal ITextElement GetSipSettingDomainsText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("ClickToCallSettingsPageSipSettingDomainTextBlock"));
        }

        internal ITextElement GetSipSettingPortText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("ClickToCallSettingsPageSipSettingPortTextBlock"));
        }

        internal ITextElement GetSipSettingDialPlanText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("ClickToCallSettingsPageSipSettingDialPlanTextBlock"));
        }

        internal ITextElement GetSipSettingMacAddressText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("ClickToCallSettingsPageSipSettingMacAddressTextBlock"));
        }

        internal ClickToCallLineRegistrationsPageBase GetLineRegistrationsPanel(string lineNumber)
        {
            // A new registration page is built on every call. A line with no matching panel throws
            // from that constructor instead of returning null.
            return new ClickToCallLineRegistrationsPageBase(WindowElement, lineNumber);
        }

        internal IButtonElement GetCloseButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("SettingsCloseBlk"));
        }
    }
}
