/*
 * Runs TargetCommand with TargetCommandParameter when the right mouse button is released over the
 * attached element with a click count equal to ClickCount. Handled is a plain property, not a
 * dependency property, so it can be set in XAML but not bound; it decides whether the triggering
 * event is marked handled.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace QuabeVia.Components.GlobalSearch
{
   public class RightClickBehavior : Behavior<FrameworkElement>
   {
      public static readonly DependencyProperty TargetCommandProperty = DependencyProperty.Register(
         "TargetCommand", typeof(ICommand), typeof(RightClickBehavior), new PropertyMetadata(null));

      public static readonly DependencyProperty TargetCommandParameterProperty = DependencyProperty.Register(
         "TargetCommandParameter", typeof(object), typeof(RightClickBehavior), new PropertyMetadata(null));

      public bool Handled
      {
         get; set;
      }

      public int ClickCount
      {
         get { return (int) GetValue(ClickCountProperty); }
         set { SetValue(ClickCountProperty, value); }
      }

      public object TargetCommandParameter
      {
         get { return GetValue(TargetCommandParameterProperty); }
         set { SetValue(TargetCommandParameterProperty, value); }
      }

      /// <summary>
      /// Defaults to 1, a single right click; with 2, the first release of a double click carries
      /// ClickCount 1 and is ignored, and only the second release runs the command.
      /// </summary>
      public static readonly DependencyProperty ClickCountProperty = DependencyProperty.Register(
         "ClickCount", typeof(int), typeof(RightClickBehavior), new PropertyMetadata(1));

      public ICommand TargetCommand
      {
         get { return (ICommand) GetValue(TargetCommandProperty); }
         set { SetValue(TargetCommandProperty, value); }
      }

      protected override void OnAttached()
      {
         base.OnAttached();

         // Hooks the release event, MouseRightButtonUp, despite the handler's name.
         AssociatedObject.MouseRightButtonUp += AssociatedObjectOnMouseRightDown;
      }

      private void AssociatedObjectOnMouseRightDown(object sender, MouseButtonEventArgs e)
      {
         if (e.ClickCount == ClickCount)
         {
            TargetCommand?.Execute(TargetCommandParameter);
            if (Handled)
            {
               e.Handled = true;
            }
         }
      }
   }
}
