/*
 * The element locators for the login screen. The constructor waits for the trader window content
 * and stores it as Element, which LoginPage reads ItemStatus from. Each getter locates a control
 * by automation ID with WaitCreateElement. The Try variants turn a failed lookup into a false
 * result, so callers can probe for a control without handling exceptions.
 */
using System;
using DrameNix.Common.Automation;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class LoginPageBase : PageBase
    {
        internal LoginPageBase(IWindowElement windowElement) : base(windowElement)
        {
            // elem must be given a value first because an assignment made inside the lambda does
            // not count as definite assignment for the read after the wait.
            IElement elem = null;
            // The lookup is retried until it succeeds or 10000 ms pass. A window whose content
            // never appears makes construction throw, so no LoginPage exists without an Element.
            if (!Utils.IsTrueBeforeTimeOut(() => TryCreateElement(Locate.ByAutomationId("TraderWindowContent", ReferenceType.Absolute), out elem), 10000))
                throw new Exception("Could not locate the Trader window content");
            // Only the last successful TryCreateElement result is stored, and the wait ends as
            // soon as one succeeds.
            Element = elem;
        }

        internal ITextBoxElement GetUsernameTextBox()
        {
            return WaitCreateElement<ITextBoxElement>(Locate.ByAutomationId("AuthUserNameBox"));
        }

        internal ITextBoxElement GetPasswordTextBox()
        {
            return WaitCreateElement<ITextBoxElement>(Locate.ByAutomationId("AuthPasswordPBox"));
        }

        internal IButtonElement GetSubmitLoginButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("AuthLoginBtn"));
        }

        internal bool TryGetSubmitLoginButton(out IElement element)
        {
            return TryCreateElement(Locate.ByAutomationId("AuthLoginBtn"), out element);
        }

        internal IButtonElement GetCancelLoginButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("AuthCancelBtn"));
        }

        internal bool TryGetCancelLoginButton(out IElement element)
        {
            return TryCreateElement(Locate.ByAutomationId("AuthCancelBtn"), out element);
        }

        internal ICheckBoxElement GetRememberMeCheckBox()
        {
            return WaitCreateElement<ICheckBoxElement>(Locate.ByAutomationId("AuthSavePasswordChk"));
        }

        internal ITextElement GetForgotPasswordText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("AuthForgotPasswordBlk"));
        }

        internal IButtonElement GetSettingsButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("AuthNetworkSettingsBtn"));
        }

        internal IElement GetLoginSettingsPageElement()
        {
            return WaitCreateElement<IElement>(Locate.ByAutomationId("NetworkSettingPanel"));
        }

        /// <summary>
        /// Any exception thrown by the waiting getter counts as not found, with element set to
        /// null, so a slow lookup and a missing panel look the same to the caller.
        /// </summary>
        internal bool TryGetLoginSettingsPageElement(out IElement element)
        {
            try
            {
                element = GetLoginSettingsPageElement();
                return true;
            }
            catch (Exception)
            {
                element = null;
                return false;
            }
        }

        internal ITextElement GetMessageText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("LoginStateMessage"));
        }

        internal IElement GetForgotPasswordPageElement()
        {
            // This locator and the close button pass ReferenceType.Absolute explicitly, unlike the
            // other getters in this class.
            return WaitCreateElement<IElement>(Locate.ByAutomationId("ForgotPasswordPanel", ReferenceType.Absolute));
        }

        internal bool TryGetForgotPasswordPageElement(out IElement element)
        {
            try
            {
                element = GetForgotPasswordPageElement();
                return true;
            }
            catch (Exception)
            {
                element = null;
                return false;
            }
        }

        internal IButtonElement GetCloseButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("PART_Close", ReferenceType.Absolute));
        }
    }
}
