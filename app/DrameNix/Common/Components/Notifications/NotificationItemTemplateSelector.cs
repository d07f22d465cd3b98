/*
 * Chooses a notification item's data template from the interfaces the item implements.
 */
using System.Windows;
using System.Windows.Controls;

namespace DrameNix.Common.Components.Notifications
{
	public class NotificationItemTemplateSelector : DataTemplateSelector
	{
        public DataTemplate NotificationItemTemplate { get; set; }
        public DataTemplate ClickableNotificationItemTemplate { get; set; }
        public DataTemplate MultiOptionClickableCountDownNotificationTemplate { get; set; }

        /// <summary>
        /// Cases are tested top to bottom, so an item that matches several interfaces gets the
        /// first template listed. An item that matches none of them gets null.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container) =>
            item switch
            {
                IClickableNotificationItem => ClickableNotificationItemTemplate,
                IMultiOptionClickableCountDownNotificationItem _ => MultiOptionClickableCountDownNotificationTemplate,
                INotificationItem => NotificationItemTemplate,
                _ => null,
            };
    }
}
