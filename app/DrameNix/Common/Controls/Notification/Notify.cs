/*
 * Holds arbitrary content plus two bindable string messages, one for success and one for failure,
 * as dependency properties so styles and bindings can drive them; both default to null and the
 * class adds no behavior of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace DrameNix.Common.Controls.Notification
{
    public class Notify : ContentControl
    {
        public static readonly DependencyProperty SuccessMessageProperty =
          DependencyProperty.Register(nameof(SuccessMessage), typeof(string), typeof(Notify), new PropertyMetadata(null));

        public static readonly DependencyProperty FailureMessageProperty =
        DependencyProperty.Register(nameof(FailureMessage), typeof(string), typeof(Notify), new PropertyMetadata(null));


        public string SuccessMessage
        {
            get => (string)GetValue(SuccessMessageProperty);
            set => SetValue(SuccessMessageProperty, value);
        }

        public string FailureMessage
        {
            get => (string)GetValue(FailureMessageProperty);
            set => SetValue(FailureMessageProperty, value);
        }
    }
}
