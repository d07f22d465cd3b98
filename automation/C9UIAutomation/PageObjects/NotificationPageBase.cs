/*
 * Page object for a notification. One constructor waits for the notification root by automation
 * identifier with an absolute reference, and the other hands an element that has already been
 * found to the base constructor. ItemType and ItemStatus read from that root. Getters wait for the
 * message parts, countdown, title, option controls and close button by identifier, while the Try
 * variants use TryCreateElement and report presence as a bool.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    /// <summary>
    /// Represents the page object to control notification window.
    /// </summary>
    public class NotificationPageBase : PageBase
    {
        /// <summary>
        /// Both properties read from Element, so they rely on one of the constructors having set
        /// it.
        /// </summary>
        internal string ItemType
        {
            get
            {
                return Element.ItemType;
            }
        }
        internal string ItemStatus
        {
            get
            {
                return Element.ItemStatus;
            }
        }
        internal NotificationPageBase(IWindowElement windowElement)
            : base(windowElement)
        {
            Element = this.WaitCreateElement<IElement>(Locate.ByAutomationId("NotificationPage", ReferenceType.Absolute));
        }

        /// <summary>
        /// Passes the element to the two-argument base constructor instead of assigning Element
        /// here, so no wait for the NotificationPage root takes place.
        /// </summary>
        internal NotificationPageBase(IWindowElement windowElement, IElement element)
            : base(windowElement, element)
        {
        }

        // Message
        internal ITextElement GetMessageText()
        {
            return this.WaitCreateElement<ITextElement>(Locate.ByAutomationId("NotificationTextDisplay"));
        }

        /// <summary>
        /// Calls TryCreateElement rather than WaitCreateElement or TryWaitCreateElement, and the
        /// returned bool tells whether the message text was found.
        /// </summary>
        internal bool TryGetMessageText(out ITextElement textElement)
        {
            return this.TryCreateElement(Locate.ByAutomationId("NotificationTextDisplay"), out textElement);
        }

        internal ITextElement GetMessageHighlightText()
        {
            return this.WaitCreateElement<ITextElement>(Locate.ByAutomationId("NotificationTextDisplayHighlight"));
        }

        internal ITextElement GetMessageEndText()
        {
            return this.WaitCreateElement<ITextElement>(Locate.ByAutomationId("NotificationTextDisplayEnd"));
        }

        internal IButtonElement GetClickButton()
        {
            return this.WaitCreateElement<IButtonElement>(Locate.ByAutomationId("NotificationTextLink"));
        }

        // CountDown.
        internal ITextElement GetMessageCountDownText()
        {
            return this.WaitCreateElement<ITextElement>(Locate.ByAutomationId("NotificationPageCountDownText"));
        }

        // Title.
        internal ITextElement GetTitleText()
        {
            return this.WaitCreateElement<ITextElement>(Locate.ByAutomationId("NotificationPageTitleText"));
        }

        /// <summary>
        /// Same pattern as TryGetMessageText, applied to the title identifier.
        /// </summary>
        internal bool TryGetTitleText(out ITextElement textElement)
        {
            return this.TryCreateElement(Locate.ByAutomationId("NotificationPageTitleText"), out textElement);
        }

        // Option Text.
        internal ITextElement GetOptionText()
        {
            return this.WaitCreateElement<ITextElement>(Locate.ByAutomationId("NotificationPageOptionText"));
        }

        // Option Button
        internal IButtonElement GetOptionButton()
        {
            return this.WaitCreateElement<IButtonElement>(Locate.ByAutomationId("NotificationPageOptionButton"));
        }

        internal ITextElement GetOptionCloseText()
        {
            return this.WaitCreateElement<ITextElement>(Locate.ByAutomationId("NotificationPageOptionCloseText"));
        }

        /// <summary>
        /// The option close text and option close button have identifiers separate from those of
        /// the notification's own close button below.
        /// </summary>
        internal IButtonElement GetOptionCloseButton()
        {
            return this.WaitCreateElement<IButtonElement>(Locate.ByAutomationId("NotificationPageOptionCloseButton"));
        }

        // Close Button.
        internal IButtonElement GetCloseButton()
        {
            return this.WaitCreateElement<IButtonElement>(Locate.ByAutomationId("NotificationTextDisplayCloseButton"));
        }
    }
}
