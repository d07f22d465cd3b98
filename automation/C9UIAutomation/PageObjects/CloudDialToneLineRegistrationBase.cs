/*
 * Wraps the registration entry for one cloud dial tone line. The constructor finds the entry whose
 * automation id ends with the given line number, and the getters then read its status, extension
 * number, appearance and inward dial texts through relative locators.
 */
namespace C9UIAutomation.PageObjects
{
    using C9UIAutomation.Elements;
    using System;

    internal class CloudDialToneLineRegistrationBase : PageBase
    {
        public CloudDialToneLineRegistrationBase(IWindowElement windowElement, string lineNumber)
            : base(windowElement)
        {
            // Set longer timeout here since it may take a while to find the correct line registration
            TimeOutMilliseconds = 20000;

            // A TimeOutMilliseconds of 20000 is 20 seconds; it is assigned before this lookup and
            // is not reset afterwards.
            try
            {
                // For line number "1001" the automation id is
                // "CloudDialToneLineRegistration_1001".
                Element = WaitCreateElement<IElement>(Locate.ByAutomationId($"CloudDialToneLineRegistration_{lineNumber}"));
            }
            catch
            {
                // Any failure of the lookup is replaced by a plain Exception naming the number, so
                // callers see which line was missing.
                throw new Exception("Registration line could not be found for number " + lineNumber);
            }
        }

        internal ITextElement GetRegistrationStatusText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("CloudDialToneSettingsPageRegisteredLineStatus", ReferenceType.Relative));
        }

        internal ITextElement GetRegistrationNumberText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("CloudDialToneSettingsPageRegisteredLineExtensionNumber", ReferenceType.Relative));
        }

        internal ITextElement GetRegistrationNumberOfAppearanceText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("CloudDialToneSettingsPageRegisteredLineAppearance", ReferenceType.Relative));
        }

        internal ITextElement GetRegistrationDirectInwardDialText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("CloudDialToneSettingsPageRegisteredLineRedirectInwardDial", ReferenceType.Relative));
        }
    }
}
