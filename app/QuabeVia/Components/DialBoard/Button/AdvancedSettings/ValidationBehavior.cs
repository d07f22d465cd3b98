/*
 * Checks the text of the attached TextBox on every change and reports problems in a bound
 * TextBlock. While the text is invalid the box border uses the theme's negative brush, and it goes
 * back to the normal border brush once the text passes. The ValidationType property picks which
 * character rule applies, and blank text always fails first.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Media;
using DrameNix.Common.Components.RestCall;
using C9Theme;

namespace QuabeVia.Components.DialBoard.Button.AdvancedSettings
{
    [ExcludeFromCodeCoverage]
    public class ValidationBehavior : Behavior<TextBox>
    {
        #region Properties

        public TextBlock ValidationElement
        {
            get { return (TextBlock)GetValue(ValidationElementProperty); }
            set { SetValue(ValidationElementProperty, value); }
        }

        public ValidationType ValidationType
        {
            get { return (ValidationType)GetValue(ValidationTypeProperty); }
            set { SetValue(ValidationTypeProperty, value); }
        }

        #endregion Properties

        #region Dependency Properties

        public static readonly DependencyProperty ValidationElementProperty =
            DependencyProperty.Register("ValidationElement", typeof(TextBlock), typeof(ValidationBehavior),
                new PropertyMetadata(null));

        /// <summary>
        /// With no explicit ValidationType the default AlphaNumeric applies. The switch in
        /// ValidateButton has no case for it, so only the blank-text check runs.
        /// </summary>
        public static readonly DependencyProperty ValidationTypeProperty =
            DependencyProperty.Register("ValidationType", typeof(ValidationType), typeof(ValidationBehavior),
                new PropertyMetadata(ValidationType.AlphaNumeric));

        #endregion

        #region Protected Methods

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.TextChanged += ValidateButton;
        }

        private void ValidateButton(object sender, RoutedEventArgs e)
        {
            // Without a target TextBlock nothing is checked, and the border is left unchanged too.
            if (ValidationElement == null)
            {
                return;
            }

            var textbox = sender as TextBox;
            // A null sender or null text counts as blank, which also means textbox is non-null by
            // the time the switch below reads it.
            if (string.IsNullOrWhiteSpace(textbox?.Text))
            {
                Show();
                ValidationElement.Text = "Button label must be provided.";
                return;
            }
            switch (ValidationType)
            {
                case ValidationType.AlphaNumericWhiteSpace:
                    if (!textbox.Text.IsAlphaNumericWhiteSpace())
                    {
                        Show();
                        ValidationElement.Text = "Only alphanumerics & whitespaces allowed.";
                        return;
                    }
                    break;
                case ValidationType.AlphaNumericWhiteSpaceSpecialChars:
                    if (!textbox.Text.IsAlphaNumericWhiteSpaceSpecialChars())
                    {
                        Show();
                        ValidationElement.Text =
                            "Only alphanumerics, whitespaces, and supported special characters allowed.";
                        return;
                    }
                    break;
            }
            // Hidden rather than Collapsed keeps the message's layout space, so the form does not
            // shift as errors come and go.
            ValidationElement.Visibility = Visibility.Hidden;
            AssociatedObject.BorderBrush =
                (Brush)System.Windows.Application.Current.FindResource(MetroPalette.BorderBrush);
        }

        /// <summary>
        /// Show only changes visibility and the border; each caller sets the message text
        /// afterwards.
        /// </summary>
        private void Show()
        {
            ValidationElement.Visibility = Visibility.Visible;
            AssociatedObject.BorderBrush = (Brush)Application.Current.FindResource(MetroPalette.NegativeBrush);
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            // Unsubscribing here pairs with OnAttached, so the behavior stops validating once it
            // is removed from the box.
            AssociatedObject.TextChanged -= ValidateButton;
        }

        #endregion Protected Methods
    }
}
