/*
 * Selects an item on hover: when the mouse enters the attached Border, the Border's DataContext is
 * passed to SelectItemCommand, and nothing happens if no command is bound.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace QuabeVia.Components.GlobalSearch
{
   public class MouseEnterSelectBehavior : Behavior<Border>
   {
      public static readonly DependencyProperty SelectItemCommandProperty = DependencyProperty.Register(
         "SelectItemCommand", typeof(ICommand), typeof(MouseEnterSelectBehavior), new PropertyMetadata(null));

      public ICommand SelectItemCommand
      {
         get { return (ICommand)GetValue(SelectItemCommandProperty); }
         set { SetValue(SelectItemCommandProperty, value); }
      }

      protected override void OnAttached()
      {
         base.OnAttached();

         AssociatedObject.MouseEnter += AssociatedObjectOnMouseEnter;
      }

      private void AssociatedObjectOnMouseEnter(object sender, MouseEventArgs e)
      {
         // The DataContext is read at the moment of entry, so the command receives whatever data
         // the Border shows at that time.
         SelectItemCommand?.Execute(AssociatedObject.DataContext);
      }
   }
}
