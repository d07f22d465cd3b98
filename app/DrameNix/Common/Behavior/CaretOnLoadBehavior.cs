/*
 * Puts the TextBox caret after the last character each time the box is loaded, for example at
 * index 3 for the text "abc". The move is queued on the dispatcher, so it runs after the Loaded
 * handler returns rather than inside it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using JetBrains.Annotations;

namespace DrameNix.Common.Behavior
{
    [PublicAPI]
    public class CaretOnLoadBehavior : Behavior<TextBox>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Loaded += AssociatedObjectOnLoaded;
        }

        private void AssociatedObjectOnLoaded(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() => { AssociatedObject.CaretIndex = AssociatedObject.Text.Length; }));
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.Loaded -= AssociatedObjectOnLoaded;
        }
    }
}
