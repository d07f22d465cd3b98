/*
 * Stops context menus from opening on the attached grid by marking every ContextMenuOpening event
 * it receives as handled.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace DrameNix.Common.Behavior
{
    public class DisableRightClickOpenContextMenuBehavior : Behavior<Grid>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.ContextMenuOpening += AssociatedObject_ContextMenuOpening;            
        }

        private void AssociatedObject_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // The event bubbles, so this also suppresses menus on child elements whose opening
            // event reaches the grid.
            e.Handled = true;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.ContextMenuOpening -= AssociatedObject_ContextMenuOpening;
        }
    }
}
