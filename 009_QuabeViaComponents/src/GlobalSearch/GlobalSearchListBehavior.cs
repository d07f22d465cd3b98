/*
 * Lets a search TextBox drive the result list from the keyboard: Down and Up call
 * ChangeSelectionCommand with true or false, and Return calls InvokeSelectedItemActionCommand.
 * Both commands are bindable dependency properties, and a command that is not bound is simply
 * skipped.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace QuabeVia.Components.GlobalSearch
{
   public class GlobalSearchListBehavior : Behavior<TextBox>
   {
      public static readonly DependencyProperty ChangeSelectionCommandProperty = DependencyProperty.Register(
         "ChangeSelectionCommand", typeof(ICommand), typeof(GlobalSearchListBehavior), new PropertyMetadata(null));

      public ICommand ChangeSelectionCommand
      {
         get { return (ICommand)GetValue(ChangeSelectionCommandProperty); }
         set { SetValue(ChangeSelectionCommandProperty, value); }
      }

      public static readonly DependencyProperty InvokeSelectedItemActionCommandProperty = DependencyProperty.Register(
         "InvokeSelectedItemActionCommand", typeof(ICommand), typeof(GlobalSearchListBehavior), new PropertyMetadata(null));

      public ICommand InvokeSelectedItemActionCommand
      {
         get { return (ICommand)GetValue(InvokeSelectedItemActionCommandProperty); }
         set { SetValue(InvokeSelectedItemActionCommandProperty, value); }
      }

      protected override void OnAttached()
      {
         base.OnAttached();

         // PreviewKeyDown tunnels, so these keys reach the behavior before the TextBox itself
         // handles them; the subscription is removed again in OnDetaching.
         AssociatedObject.PreviewKeyDown += AssociatedObjectOnPreviewKeyDown;
      }

      protected override void OnDetaching()
      {
         base.OnDetaching();

         AssociatedObject.PreviewKeyDown -= AssociatedObjectOnPreviewKeyDown;
      }

      private void AssociatedObjectOnPreviewKeyDown(object sender, KeyEventArgs e)
      {
         // The bool argument gives the direction: true for Down, false for Up.
         if (e.Key == Key.Down)
         {
            ChangeSelectionCommand?.Execute(true);
         }
         else if (e.Key == Key.Up)
         {
            ChangeSelectionCommand?.Execute(false);
         }
         else if (e.Key == Key.Return)
         {
            InvokeSelectedItemActionCommand?.Execute(null);
            // Only Return is marked handled, which stops it from reaching the TextBox; arrow keys
            // stay unhandled and still pass on.
            e.Handled = true;
         }
      }
   }
}
