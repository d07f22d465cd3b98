// Stands in for Hardcodet.NotifyIcon.Wpf's TaskbarIcon: the tray icon's events and balloon members that
// Shell.xaml and the balloon controls use. It puts no icon in the tray and renders nothing, so it never
// shows a balloon.
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Hardcodet.Wpf.TaskbarNotification
{
    public class TaskbarIcon : FrameworkElement
    {
        public static readonly RoutedEvent TrayMouseDoubleClickEvent = EventManager.RegisterRoutedEvent(
            "TrayMouseDoubleClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TaskbarIcon));

        /// <summary>
        /// Raised on a balloon as it is shown; the balloon controls start their fade-in on it.
        /// </summary>
        public static readonly RoutedEvent BalloonShowingEvent = EventManager.RegisterRoutedEvent(
            "BalloonShowing", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TaskbarIcon));

        /// <summary>
        /// Raised on a balloon as it is closed; the balloon controls handle it and fade out.
        /// </summary>
        public static readonly RoutedEvent BalloonClosingEvent = EventManager.RegisterRoutedEvent(
            "BalloonClosing", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TaskbarIcon));

        /// <summary>
        /// The icon that shows a balloon, inherited by the balloon's elements.
        /// </summary>
        public static readonly DependencyProperty ParentTaskbarIconProperty = DependencyProperty.RegisterAttached(
            "ParentTaskbarIcon", typeof(TaskbarIcon), typeof(TaskbarIcon), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

        public event RoutedEventHandler TrayMouseDoubleClick
        {
            add => AddHandler(TrayMouseDoubleClickEvent, value);
            remove => RemoveHandler(TrayMouseDoubleClickEvent, value);
        }

        /// <summary>
        /// The popup of the balloon being shown: none, as no balloon is ever shown.
        /// </summary>
        public Popup CustomBalloon { get; }

        public static void AddBalloonClosingHandler(DependencyObject element, RoutedEventHandler handler)
        {
            ((UIElement)element).AddHandler(BalloonClosingEvent, handler);
        }

        public static TaskbarIcon GetParentTaskbarIcon(DependencyObject d)
        {
            return (TaskbarIcon)d.GetValue(ParentTaskbarIconProperty);
        }

        /// <summary>
        /// No balloon is ever shown, so there is none to close.
        /// </summary>
        public void CloseBalloon()
        {
        }

        /// <summary>
        /// No balloon is ever shown, so no close timer runs.
        /// </summary>
        public void ResetBalloonCloseTimer()
        {
        }
    }
}
