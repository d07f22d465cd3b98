/*
 * WPF behavior for a TextBox that moves the caret to the end of the text and focuses the box
 * whenever the bindable Notified property changes value. The dependency property's change callback
 * forwards old and new values to an instance method, which does nothing until the behavior is
 * attached.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace QuabeVia.Components.GlobalSearch
{
    public class MoveCaretBehavior : Behavior<TextBox>
    {
        private static void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is MoveCaretBehavior f)
            {
                f.OnNotifiedChanged((bool)e.OldValue, (bool)e.NewValue);
            }
        }

        /// <summary>
        /// The default value is false, and every change goes through PropertyChangedCallback.
        /// </summary>
        public static readonly DependencyProperty NotifiedProperty = DependencyProperty.Register("Notified", typeof(bool), typeof(MoveCaretBehavior), new PropertyMetadata(false, PropertyChangedCallback));

        public bool Notified
        {
            get => (bool)GetValue(NotifiedProperty);
            set => SetValue(NotifiedProperty, value);
        }

        private void OnNotifiedChanged(bool eOldValue, bool eNewValue)
        {
            if (AssociatedObject == null) return;

            if (eNewValue != eOldValue)
            {
                // A change in either direction triggers this, so setting the bound value to true
                // or back to false both move the caret.
                AssociatedObject.CaretIndex = AssociatedObject.Text.Length;
                // Focus is queued on the dispatcher rather than called directly, so it runs after
                // the current work on the UI thread.
                Dispatcher.BeginInvoke(new Action(() => AssociatedObject.Focus()));
            }
        }
    }
}
