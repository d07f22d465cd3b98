/*
 * Validates a TextBox's text on every change and reports the result through a separate TextBlock
 * and the box's border brush. Empty or whitespace text always fails. Otherwise the ValidationType
 * picks a character check, and a pass hides the TextBlock and restores the normal border. Show
 * applies the error look before each message is written. When the TextBox unloads, the message is
 * hidden and emptied and the border is restored. Nothing is validated when no ValidationElement is
 * set.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using DrameNix.Common.Components.RestCall;
using C9Theme;

namespace DrameNix.Common.Wpf.Behavior
{
    [ExcludeFromCodeCoverage]
    public class ValidationBehavior : System.Windows.Interactivity.Behavior<TextBox>
    {
        public static readonly DependencyProperty ValidationElementNameProperty =
            DependencyProperty.Register("ValidationElementName", typeof(string), typeof(ValidationBehavior),
                new PropertyMetadata(null));

        /// <summary>
        /// Name used in the empty-text message. When it is null or whitespace, a default label is
        /// used instead.
        /// </summary>
        public string ValidationElementName
        {
            get => (string)GetValue(ValidationElementNameProperty);
            set => SetValue(ValidationElementNameProperty, value);
        }

        public static readonly DependencyProperty ValidationElementProperty =
            DependencyProperty.Register("ValidationElement", typeof(TextBlock), typeof(ValidationBehavior),
                new PropertyMetadata(null));

        public TextBlock ValidationElement
        {
            get => (TextBlock)GetValue(ValidationElementProperty);
            set => SetValue(ValidationElementProperty, value);
        }

        public static readonly DependencyProperty ValidationTypeProperty =
            DependencyProperty.Register("ValidationType", typeof(ValidationType), typeof(ValidationBehavior),
                new PropertyMetadata(ValidationType.AlphaNumeric));
        /// <summary>
        /// Defaults to AlphaNumeric, which has no case in ValidateButton, so with that type only
        /// the empty-text check applies.
        /// </summary>
        public ValidationType ValidationType
        {
            get => (ValidationType)GetValue(ValidationTypeProperty);
            set => SetValue(ValidationTypeProperty, value);
        }
        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.TextChanged += ValidateButton;
            AssociatedObject.Unloaded += ResetValidation;
        }

        private void ValidateButton(object sender, RoutedEventArgs e)
        {
            if (ValidationElement == null)
            {
                return;
            }

            var textBox = sender as TextBox;
            if (string.IsNullOrWhiteSpace(textBox?.Text))
            {
                Show();
                // Example: with ValidationElementName "Label" the message reads "Label must be
                // provided.", and with no name it reads "Button label must be provided."
                ValidationElement.Text = (!string.IsNullOrWhiteSpace(ValidationElementName)
                    ? ValidationElementName
                    : "Button label") + " must be provided.";

                return;
            }

            switch (ValidationType)
            {
                // Each case applies only when its check fails. A passing check, or any other type,
                // falls through to the success path below.
                case ValidationType.AlphaNumericWhiteSpace when !textBox.Text.IsAlphaNumericWhiteSpace():
                    Show();
                    ValidationElement.Text = "Only alphanumerics & whitespaces allowed.";
                    return;
                case ValidationType.AlphaNumericWhiteSpaceSpecialChars when
                    !textBox.Text.IsAlphaNumericWhiteSpaceSpecialChars():
                    Show();
                    ValidationElement.Text = "Only alphanumerics, whitespaces, and supported special characters allowed.";
                    return;
            }

            // Hidden rather than Collapsed, so the message keeps its layout space while it is not
            // shown.
            ValidationElement.Visibility = Visibility.Hidden;
            AssociatedObject.BorderBrush =
                (System.Windows.Media.Brush)Application.Current.FindResource(MetroPalette.BorderBrush);
        }

        private void Show()
        {
            ValidationElement.Visibility = Visibility.Visible;
            AssociatedObject.BorderBrush =
                (System.Windows.Media.Brush)Application.Current.FindResource(MetroPalette.NegativeBrush);
        }

        private void ResetValidation(object sender, RoutedEventArgs e)
        {
            if (ValidationElement == null)
            {
                return;
            }

            ValidationElement.Visibility = Visibility.Hidden;
            AssociatedObject.BorderBrush =
                (System.Windows.Media.Brush)Application.Current.FindResource(MetroPalette.BorderBrush);
            // The text is emptied as well, so no old message is shown before the next change
            // validates again.
            ValidationElement.Text = string.Empty;
        }

        protected override void OnDetaching()
        { 
            base.OnDetaching();

            AssociatedObject.TextChanged -= ValidateButton;
            AssociatedObject.Unloaded -= ResetValidation;
        }
    }
}
