/*
 * Lets an element's context menu run the open-menu command of whatever the element is bound to
 * when the menu opens.
 */
using QuabeVia.Components.Cdt;
using System.Windows.Controls;
using System.Windows.Interactivity;
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Contracts.CallWellDialPad;

namespace QuabeVia.Components.CallWell
{
   public class BoxOnContextMenuBehavior : Behavior<System.Windows.FrameworkElement>
   {
      protected override void OnAttached()
      {
         base.OnAttached();
         if (AssociatedObject != null)
         {
            AssociatedObject.ContextMenuOpening += AssociatedObjectOnContextMenuOpening;
         }
      }

      private void AssociatedObjectOnContextMenuOpening(object sender, ContextMenuEventArgs e)
      {
         if (AssociatedObject != null && AssociatedObject.ContextMenu != null)
         {
            var la = AssociatedObject.DataContext as ICdtExtensionAppearanceModel;
            if (la != null)
            {
               // For an extension appearance, the menu is rebound to its BoxedOnWrapper before the
               // command runs, so menu bindings resolve against the wrapper. A dial-pad item keeps
               // the menu's inherited context, and any other data context does nothing.
               AssociatedObject.ContextMenu.DataContext = la.BoxedOnWrapper;
               la.BoxedOnWrapper.OpenContextMenuCommand.Execute(null);
            }
            else
            {
               var boxedOn = AssociatedObject.DataContext as ICdtBoxOnDialPadItem;
               boxedOn?.OpenContextMenuCommand.Execute(null);
            }

         }
      }
   }
}
