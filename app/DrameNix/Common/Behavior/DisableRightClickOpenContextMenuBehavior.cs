/*
 * Stops the attached Grid's context menu from opening by marking every ContextMenuOpening event it
 * receives as handled. The handler checks nothing, so every opening request is blocked, not only
 * right clicks.
 */
using System.Windows.Controls;
using System.Windows.Interactivity;
using JetBrains.Annotations;

namespace DrameNix.Common.Behavior
{
    [PublicAPI]
    public class DisableRightClickOpenContextMenuBehavior : Behavior<Grid>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.ContextMenuOpening += AssociatedObject_ContextMenuOpening;
        }

        private void AssociatedObject_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            e.Handled = true;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.ContextMenuOpening -= AssociatedObject_ContextMenuOpening;
        }
    }
}
