/*
 * Page objects for notification items: NotificationPage gets its kind and level from the base item
 * data, exposes the item's text parts and buttons, and guards members that only some kinds have
 * with a type test against the subclass interfaces. GetNotificationPage builds the subclass that
 * matches the reported Type over the same window and element, so its guarded members can pass.
 * TryGetMessage reads the main text without throwing.
 */
using DrameNix.Common.Automation;
using DrameNix.Common.Components.Notifications;
using C9UIAutomation.Elements;
using System;

namespace C9UIAutomation.PageObjects
{
    public class NotificationPage : NotificationPageBase, INotificationPage
    {
        public NotificationType Type => ItemType.ToNotificationType();
        public NotificationLevel Level => ItemStatus.ToNotificationLevel();

        /// <summary>
        /// A countdown notification keeps its main text in the title element. Every other kind
        /// keeps it in the message element.
        /// </summary>
        public string Message => this is IMultiOptionClickableCountDownNotificationPage 
            ? GetTitleText().Text 
            : GetMessageText().Text;

        public string MessageHighlight
        {
            get => this is IClickableNotificationPage
                ? GetMessageHighlightText().Text
                : throw new Exception($"Incorrect notification type: {Type}");
        }

        public string MessageEnd
        {
            get => this is IClickableNotificationPage
                ? GetMessageEndText().Text
                : throw new Exception($"Incorrect notification type: {Type}");
        }

        /// <summary>
        /// Parses the displayed countdown text with int.Parse. For example, "12" gives 12, while
        /// text that is not an integer makes int.Parse throw.
        /// </summary>
        public int CountDown
        {
            get => this is IMultiOptionClickableCountDownNotificationPage
                ? int.Parse(GetMessageCountDownText().Text)
                : throw new Exception($"Incorrect notification type: {Type}");
        }

        public string OptionText
        {
            get => this is IMultiOptionClickableCountDownNotificationPage
                ? GetOptionText().Text
                : throw new Exception($"Incorrect notification type: {Type}");
        }

        public string CloseText
        {
            get => this is IMultiOptionClickableCountDownNotificationPage
                ? GetOptionCloseText().Text
                : throw new Exception($"Incorrect notification type: {Type}");
        }

        public NotificationPage(IWindowElement windowElement) : base(windowElement)
        {
        }

        public NotificationPage(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }

        public void Click()
        {
            if (!(this is IClickableNotificationPage))
                throw new Exception($"Incorrect notification type: {Type}");

            GetClickButton().Click();
        }

        public void ClickOption()
        {
            if (!(this is IMultiOptionClickableCountDownNotificationPage))
                throw new Exception($"Incorrect notification type: {Type}");

            GetOptionButton().Click();
        }

        public void ClickClose()
        {
            if (!(this is IMultiOptionClickableCountDownNotificationPage))
                throw new Exception($"Incorrect notification type: {Type}");

            GetOptionCloseButton().Click();
        }

        /// <summary>
        /// Not guarded, so it runs for every notification kind.
        /// </summary>
        public void Close()
        {
            GetCloseButton().Click();
        }

        /// <summary>
        /// Switches on the Type read from the item. For example, Clickable gives a
        /// ClickableNotificationPage over the same WindowElement and Element, and Click then passes
        /// its guard. Any other type throws.
        /// </summary>
        public INotificationPage GetNotificationPage()
        {
            switch (Type)
            {
                case NotificationType.Simple:
                    return new SimpleNotificationPage(WindowElement, Element);
                case NotificationType.Clickable:
                    return new ClickableNotificationPage(WindowElement, Element);
                case NotificationType.MultiOptionClickableCountDown:
                    return new MultiOptionClickableCountDownNotificationPage(WindowElement, Element);
                default:
                    throw new Exception("Notification type not recognised");
            }
        }

        /// <summary>
        /// Returns false instead of throwing when the text element is missing, comes back null, or
        /// when any exception occurs, and sets message to the text only on success.
        /// </summary>
        public bool TryGetMessage(out string message)
        {
            // An out parameter must be assigned on every path, so it starts empty and stays empty
            // on every false return.
            message = string.Empty;
            try
            {
                // For countdown notifications the main text is in the title element, so the title
                // must be present, or the notification is treated as not ready.
                if (this is IMultiOptionClickableCountDownNotificationPage)
                {
                    if (!TryGetTitleText(out ITextElement titleText) || titleText == null)
                    {
                        return false;
                    }

                    message = titleText.Text;
                    return true;
                }

                if (!TryGetMessageText(out ITextElement messageText) || messageText == null)
                {
                    return false;
                }

                message = messageText.Text;
                return true;
            }catch(Exception)
            {
                // Any exception, including one thrown while reading Text, ends here with an empty
                // message and false.
                message = string.Empty;
                return false;
            }
        }
    }

    /// <summary>
    /// These subclasses only forward their constructors. They exist so that the interface tests in
    /// NotificationPage pass for the matching kind.
    /// </summary>
    public class SimpleNotificationPage : NotificationPage, ISimpleNotificationPage
    {
        public SimpleNotificationPage(IWindowElement windowElement) : base(windowElement)
        {
        }

        public SimpleNotificationPage(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }
    }

    public class ClickableNotificationPage : NotificationPage, IClickableNotificationPage
    {
        public ClickableNotificationPage(IWindowElement windowElement) : base(windowElement)
        {
        }

        public ClickableNotificationPage(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }
    }

    public class MultiOptionClickableCountDownNotificationPage : NotificationPage, IMultiOptionClickableCountDownNotificationPage
    {
        public MultiOptionClickableCountDownNotificationPage(IWindowElement windowElement) : base(windowElement)
        {
        }

        public MultiOptionClickableCountDownNotificationPage(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }
    }
}
