/*
 * Makes the Enter key in a text box move focus to the next element. For a Text binding on the
 * default LostFocus trigger, this commits the typed value without the user leaving the box by
 * hand.
 */
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;


namespace DrameNix.Common.Behavior
{
    public class TextBoxEnterKeyUpdateBehavior : Behavior<TextBox>
    {
        /// <summary>
        /// Subscription is skipped when there is no associated text box.
        /// </summary>
        protected override void OnAttached()
        {
            if (AssociatedObject != null)
            {
                base.OnAttached();
                AssociatedObject.KeyDown += AssociatedObject_KeyDown;
            }
        }

        protected override void OnDetaching()
        {
            if (AssociatedObject != null)
            {
                AssociatedObject.KeyDown -= AssociatedObject_KeyDown;
                base.OnDetaching();
            }
        }

        private void AssociatedObject_KeyDown(object sender, KeyEventArgs e)
        {
            var textbox = sender as TextBox;

            if (textbox != null && e.Key == Key.Return && e.Key == Key.Return)
            {
                // Moving focus out of the box is what triggers a LostFocus binding update.
                textbox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }
    }
}
