/*
 * Checks a TextBox's text on every change and reports the result through a separate TextBlock. The
 * selected ValidationType picks one rule: alphanumerics with whitespace and special characters,
 * alphanumerics with whitespace, or a maximum length. When the rule fails, the TextBlock becomes
 * visible with a message and the box border takes the theme's negative brush. When it passes, or
 * the type has no case, the TextBlock is collapsed and the normal border brush is restored. The
 * handler is added on attach and removed on detach.
 */
namespace QuabeVia.Components.GlobalSearch
{
  using System.Diagnostics.CodeAnalysis;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Interactivity;

  using DrameNix.Common.Components.RestCall;
using C9Theme;

  [ExcludeFromCodeCoverage]
  public class ValidationBehavior : Behavior<TextBox>
  {
    public static readonly DependencyProperty ValidationElementProperty = DependencyProperty.Register(
      "ValidationElement",
      typeof(TextBlock),
      typeof(ValidationBehavior),
      new PropertyMetadata(null));

    /// <summary>
    /// The default is AlphaNumeric, which no case in ValidateInput handles, so by default every
    /// text passes.
    /// </summary>
    public static readonly DependencyProperty ValidationTypeProperty = DependencyProperty.Register(
      "ValidationType",
      typeof(ValidationType),
      typeof(ValidationBehavior),
      new PropertyMetadata(ValidationType.AlphaNumeric));

    /// <summary>
    /// With the default of 0, MaxCharacters rejects any non-empty text.
    /// </summary>
    public static readonly DependencyProperty MaxCharCountProperty = DependencyProperty.Register(
      "MaxCharCount",
      typeof(int),
      typeof(ValidationBehavior),
      new PropertyMetadata(0));

    public TextBlock ValidationElement
    {
      get => (TextBlock)GetValue(ValidationElementProperty);
      set => SetValue(ValidationElementProperty, value);
    }

    public int MaxCharCount
    {
      get => (int)GetValue(MaxCharCountProperty);
      set => SetValue(MaxCharCountProperty, value);
    }

    public ValidationType ValidationType
    {
      get => (ValidationType)GetValue(ValidationTypeProperty);
      set => SetValue(ValidationTypeProperty, value);
    }

    protected override void OnAttached()
    {
      base.OnAttached();
      this.AssociatedObject.TextChanged += this.ValidateInput;
    }

    private void ValidateInput(object sender, RoutedEventArgs e)
    {
      // Without a target TextBlock, nothing is checked and the border is left as it is.
      if (this.ValidationElement == null)
      {
        return;
      }

      var element = sender as TextBox;
      switch (this.ValidationType)
      {
        case ValidationType.AlphaNumericWhiteSpaceSpecialChars:
          if (element.Text.IsAlphaNumericWhiteSpaceSpecialChars() == false)
          {
            this.Show();

            this.ValidationElement.Text =
              "Only alphanumerics, whitespaces, and supported special characters allowed.";
            return;
          }
          break;

        case ValidationType.AlphaNumericWhiteSpace:
          if (element.Text.IsAlphaNumericWhiteSpace() == false)
          {
            this.Show();
            this.ValidationElement.Text = "Only alphanumerics & whitespaces allowed.";
            return;
          }
          break;

        case ValidationType.MaxCharacters:
          // For a MaxCharCount of 10, text of 10 characters passes and text of 11 shows the
          // message naming 10.
          if (element.Text.Length > this.MaxCharCount)
          {
            this.Show();

            this.ValidationElement.Text = $"You cannot enter more than {this.MaxCharCount} characters";
            return;
          }

          break;
      }

      this.ValidationElement.Visibility = Visibility.Collapsed;
      this.AssociatedObject.BorderBrush = (System.Windows.Media.Brush)Application.Current.FindResource(MetroPalette.BorderBrush);
    }

    private void Show()
    {
      this.ValidationElement.Visibility = Visibility.Visible;
      this.AssociatedObject.BorderBrush = (System.Windows.Media.Brush)Application.Current.FindResource(MetroPalette.NegativeBrush);
    }

    protected override void OnDetaching()
    {
      base.OnDetaching();
      this.AssociatedObject.TextChanged -= this.ValidateInput;
    }
  }
}
