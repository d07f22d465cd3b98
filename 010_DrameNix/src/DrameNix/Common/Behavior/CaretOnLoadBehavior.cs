/*
 * Places the text box caret after the last character once the box has loaded.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace DrameNix.Common.Behavior
{
    public class CaretOnLoadBehavior : Behavior<TextBox>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Loaded += AssociatedObjectOnLoaded;
        }

        private void AssociatedObjectOnLoaded(object sender, RoutedEventArgs e)
        {
            // Deferred through the dispatcher so it runs after loading and binding have filled
            // Text; with empty text the index is 0.
            Dispatcher.BeginInvoke((Action) (() => AssociatedObject.CaretIndex = AssociatedObject.Text.Length));
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.Loaded -= AssociatedObjectOnLoaded;
        }
    }
}
