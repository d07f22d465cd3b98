/*
 * Saves and restores the vertical scroll position of the first ScrollViewer found inside the
 * associated control. Setting Notify to true records the current offset. Setting it back to false
 * queues a scroll to that offset on the dispatcher, so the scroll runs after work already queued
 * there.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Media;

namespace QuabeVia.Components.CallHistory
{
    [ExcludeFromCodeCoverage]
    public class VerticalScrollBarLocationBehavior : Behavior<Control>
    {
        public static readonly DependencyProperty NotifyProperty =
            DependencyProperty.Register("Notify", typeof(bool), typeof(VerticalScrollBarLocationBehavior),
                new PropertyMetadata(false, OnNotifyChanged));

        private ScrollViewer _scrollViewer;
        private double _recordedOffset;

        private static void OnNotifyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs arg)
        {
            (obj as VerticalScrollBarLocationBehavior)?.OnNotify();
        }

        private void OnNotify()
        {
            if (_scrollViewer == null)
            {
                // The search runs lazily when Notify changes. If no ScrollViewer exists yet, the
                // field stays null and the search repeats on the next change.
                _scrollViewer = GetChildOfType<ScrollViewer>(AssociatedObject);
            }

            if (Notify && _scrollViewer != null)
            {
                _recordedOffset = _scrollViewer.VerticalOffset;
            }

            if (_scrollViewer != null && !Notify)
            {
                Dispatcher.BeginInvoke((System.Action) (() =>
                {
                    // A recorded offset of 0 returns to the top. A positive offset is restored one
                    // unit further down, so 120 becomes 121.
                    if (_recordedOffset == 0)
                    {
                        _scrollViewer.ScrollToVerticalOffset(0.0);
                    }

                    if (_recordedOffset > 0)
                    {
                        _scrollViewer.ScrollToVerticalOffset(_recordedOffset+1);
                    }
                }));
            }
        }

        public bool Notify
        {
            get
            {
                return (bool)GetValue(NotifyProperty);
            }
            set
            {
                SetValue(NotifyProperty, value);
            }
        }
        /// <summary>
        /// Depth-first search that returns the first descendant of type T. Each child is checked,
        /// then its subtree, before the next sibling. It returns null if none is found.
        /// </summary>
        private T GetChildOfType<T>(DependencyObject depObj)
            where T : DependencyObject
        {
            if (depObj == null)
                return null;

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
            {
                var child = VisualTreeHelper.GetChild(depObj, i);

                var result = (child as T) ?? GetChildOfType<T>(child);

                if (result != null)
                    return result;
            }

            return null;
        }
    }
}
