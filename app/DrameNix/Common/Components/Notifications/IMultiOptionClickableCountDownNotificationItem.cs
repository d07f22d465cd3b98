/*
 * A read-only shape with a title, option text and command, a close command and a nullable
 * CountDown. It does not extend INotificationItem.
 */
using System.Windows.Input;

namespace DrameNix.Common.Components.Notifications
{
    public interface IMultiOptionClickableCountDownNotificationItem
    {
        public string Title { get; }

        public string OptionText { get; }

        public ICommand OptionCommand { get; }

        public ICommand CloseCommand { get; }

        public int? CountDown { get; }
    }
}
