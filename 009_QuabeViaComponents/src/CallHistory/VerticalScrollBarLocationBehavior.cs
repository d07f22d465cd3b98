/*
 * Remembers a scroll position while Notify is true and restores it once Notify turns false. It
 * works on the first ScrollViewer found inside the attached Control, searching the visual tree
 * once and caching the result.
 */
using System;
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
        /// <summary>
        /// The default is false, so the first change to true records the offset. Later changes to
        /// false trigger the restore, because WPF calls OnNotifyChanged only when the value
        /// actually changes.
        /// </summary>
        public static readonly DependencyProperty NotifyProperty =
            DependencyProperty.Register("Notify", typeof(bool), typeof(VerticalScrollBarLocationBehavior),
                new PropertyMetadata(false, OnNotifyChanged));

        private double _recordedOffset;
        private ScrollViewer _scrollViewer;

        private static void OnNotifyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs arg)
        {
            (obj as VerticalScrollBarLocationBehavior)?.OnNotify();
        }

        private void OnNotify()
        {
            // The lookup is repeated on each change until a ScrollViewer is found, which covers a
            // template that has not yet been applied.
            if (_scrollViewer == null)
                _scrollViewer = GetChildOfType<ScrollViewer>(AssociatedObject);

            if (Notify && _scrollViewer != null) _recordedOffset = _scrollViewer.VerticalOffset;

            // The restore is queued on the dispatcher, so it runs after work already pending there
            // instead of inside the property change. A recorded offset of 120 is restored as 121,
            // and 0 scrolls to the top.
            if (_scrollViewer != null && !Notify)
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (_recordedOffset == 0)
                        _scrollViewer.ScrollToVerticalOffset(0);

                    if (_recordedOffset > 0)
                        _scrollViewer.ScrollToVerticalOffset(_recordedOffset + 1);
                }));
        }

        public bool Notify
        {
            get => (bool)GetValue(NotifyProperty);
            set => SetValue(NotifyProperty, value);
        }

        /// <summary>
        /// Depth-first search that returns the first match in child order; the root object itself
        /// is never tested.
        /// </summary>
        private T GetChildOfType<T>(DependencyObject depObj) where T : DependencyObject
        {
            if (depObj == null) return null;

            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
            {
                var child = VisualTreeHelper.GetChild(depObj, i);

                if (child is T dependencyObject) return dependencyObject;

                var childOfChild = GetChildOfType<T>(child);
                if (childOfChild != null) return childOfChild;
            }

            return null;
        }
    }
}
