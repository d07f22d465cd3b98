/*
 * Represents a notification banner: its type, level and message split into main, highlighted and
 * trailing parts, plus option and close labels and the matching click actions.
 */
using DrameNix.Common.Automation;
using DrameNix.Common.Components.Notifications;

namespace C9UIAutomation.PageObjects
{
    public interface INotificationPage
    {
        NotificationType Type { get; }
        NotificationLevel Level { get; }
        string Message { get; }
        string MessageHighlight { get; }
        string MessageEnd { get; }
        string OptionText { get; }
        string CloseText { get; }

        void Close();
        void Click();
        void ClickOption();
        void ClickClose();
        /// <summary>
        /// Follows the Try pattern, returning a bool and passing the text back through an out
        /// parameter.
        /// </summary>
        bool TryGetMessage(out string message);
    }
}
