/*
 * Finds the child controls of an active-call row by automation id; every locator is relative, so
 * each search runs inside the row element given to the constructor, and each waits up to the page
 * timeout before failing.
 */
using DrameNix.Common.Automation;
using C9UIAutomation.Elements;
using System;
using C9UIAutomation.PageObjects;

namespace C9UIAutomation.PageObjects
{
    public class ActiveCallRowPageBase : PageBase
    {
        public ActiveCallRowPageBase(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }

        internal IButtonElement GetActiveCallAddButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("DialToneActiveCallAddButton", ReferenceType.Relative));
        }

        internal ActiveCallType GetActiveCallType()
        {
            // The type comes from the text element's ItemType string, parsed as an enum member
            // name or number with case-sensitive matching; text that does not parse throws below.
            if (Enum.TryParse(WaitCreateElement<ITextElement>(Locate.ByAutomationId("DialToneActiveCallType", ReferenceType.Relative)).ItemType, out ActiveCallType result))
            {
                return result;
            }
            throw new Exception("Could not retrieve active call type.");
        }

        internal ITextElement GetActiveCallNameText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("DialToneActiveCallName", ReferenceType.Relative));
        }

        internal ITextElement GetActiveCallNumberText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("DialToneActiveCallNumber", ReferenceType.Relative));
        }

        /// <summary>
        /// The instance label is looked up as a button element, not a text element.
        /// </summary>
        internal IButtonElement GetInstanceLabel()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("DialToneActiveCallInstanceLabel", ReferenceType.Relative));
        }

        internal ITextElement GetActiveCallDeviceText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("DialToneActiveCallDevice", ReferenceType.Relative));
        }
    }
}
