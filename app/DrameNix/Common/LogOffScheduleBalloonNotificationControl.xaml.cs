/*
 * Balloon content for a Hardcodet TaskbarIcon that shows a log-off schedule. Header, body, tail
 * text and countdown are dependency properties so XAML can bind them. Each of the three buttons
 * closes the parent balloon and then raises BalloonClosing with Close, Ok or Extend. When the
 * taskbar icon starts closing the balloon, the routed event is marked handled and _isClosing is
 * set, so hovering no longer restarts the close timer. When the fade-out completes, the hosting
 * popup is closed and BalloonClosed is raised.
 */
#nullable enable
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Hardcodet.Wpf.TaskbarNotification;

namespace DrameNix.Common
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "RedundantExtendsListEntry")]
    public partial class LogOffScheduleBalloonNotificationControl
    {
        public LogOffScheduleBalloonNotificationControl()
        {
            InitializeComponent();
            // Subscribes to the TaskbarIcon's balloon-closing routed event on this control.
            TaskbarIcon.AddBalloonClosingHandler(this, OnBalloonClosing);
        }

        public static readonly DependencyProperty HeaderTextProperty = DependencyProperty.Register("HeaderText",
            typeof(string),
            typeof(LogOffScheduleBalloonNotificationControl),
            new FrameworkPropertyMetadata(""));

        public static readonly DependencyProperty BodyTextProperty = DependencyProperty.Register("BodyText",
            typeof(string),
            typeof(LogOffScheduleBalloonNotificationControl),
            new FrameworkPropertyMetadata(""));

        public static readonly DependencyProperty TailTextProperty = DependencyProperty.Register("TailText",
            typeof(string),
            typeof(LogOffScheduleBalloonNotificationControl),
            new FrameworkPropertyMetadata(""));

        public static readonly DependencyProperty CountDownProperty = DependencyProperty.Register("CountDown",
            typeof(int),
            typeof(LogOffScheduleBalloonNotificationControl),
            new FrameworkPropertyMetadata(0));

        public string HeaderText
        {
            get => (string)GetValue(HeaderTextProperty);
            set => SetValue(HeaderTextProperty, value);
        }

        public string BodyText
        {
            get => (string)GetValue(BodyTextProperty);
            set => SetValue(BodyTextProperty, value);
        }

        public string TailText
        {
            get => (string)GetValue(TailTextProperty);
            set => SetValue(TailTextProperty, value);
        }

        /// <summary>
        /// Only this CLR setter swaps in OptionalTail. A binding or SetValue call that writes
        /// CountDownProperty directly skips it.
        /// </summary>
        public int CountDown
        {
            get => (int)GetValue(CountDownProperty);
            set
            {
                // When the countdown reaches 1 and OptionalTail has text, TailText is replaced
                // before the new count is stored. With an empty or null OptionalTail, TailText is
                // left as it is.
                if (value == 1 && !string.IsNullOrEmpty(OptionalTail))
                {
                    TailText = OptionalTail;
                }
                SetValue(CountDownProperty, value);
            }
        }

        public string? OptionalTail { get; set; }

        public event EventHandler<LogOffBalloonCloseAction>? BalloonClosing;
        public event EventHandler? BalloonClosed;

        private void CloseButtonClick(object sender, RoutedEventArgs e)
        {
            TaskbarIcon? tb = TaskbarIcon.GetParentTaskbarIcon(this);
            tb?.CloseBalloon();
            BalloonClosing?.Invoke(this, LogOffBalloonCloseAction.Close);
        }

        private void OkButtonClick(object sender, RoutedEventArgs e)
        {
            TaskbarIcon? tb = TaskbarIcon.GetParentTaskbarIcon(this);
            tb?.CloseBalloon();
            BalloonClosing?.Invoke(this, LogOffBalloonCloseAction.Ok);
        }

        private void ExtendButtonClick(object sender, RoutedEventArgs e)
        {
            TaskbarIcon? tb = TaskbarIcon.GetParentTaskbarIcon(this);
            tb?.CloseBalloon();
            BalloonClosing?.Invoke(this, LogOffBalloonCloseAction.Extend);
        }

        /// <summary>
        /// Marking the event handled keeps the TaskbarIcon from closing the balloon itself. Closing
        /// is left to the fade-out, which ends in OnFadeOutCompleted.
        /// </summary>
        private void OnBalloonClosing(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            _isClosing = true;
        }

        private bool _isClosing;

        /// <summary>
        /// Hovering keeps the balloon open by restarting its close timer, but not after closing has
        /// begun.
        /// </summary>
        private void grid_MouseEnter(object sender, MouseEventArgs e)
        {
            if (_isClosing) return;
            TaskbarIcon? tb = TaskbarIcon.GetParentTaskbarIcon(this);
            tb?.ResetBalloonCloseTimer();
        }

        private void OnFadeOutCompleted(object sender, EventArgs e)
        {
            // Assumes the direct parent is a Popup. Any other host makes this cast throw.
            Popup pp = (Popup)Parent;
            pp.IsOpen = false;
            BalloonClosed?.Invoke(this, e);
        }
    }
}
