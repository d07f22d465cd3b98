/*
 * Extends INotificationItem with a heading split into start, highlight, end and link strings, a
 * tail string, and click and close commands.
 */
using System.Windows.Input;

namespace DrameNix.Common.Components.Notifications
{
    public interface IClickableNotificationItem : INotificationItem
    {
        public string HeadStart { get; }
        public string HeadHighlight { get; }
        public string HeadEnd { get; }
        public string HeadLink { get; }

        public string Tail { get; }
        public ICommand ClickCommand { get; }
        public ICommand CloseCommand { get; }
    }
}
