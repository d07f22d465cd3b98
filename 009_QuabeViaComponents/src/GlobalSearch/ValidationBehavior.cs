/*
 * Attachable behavior that checks a TextBox's text on every change against the chosen validation
 * rule and reports failures through a separate TextBlock. On failure it shows that TextBlock with
 * a message and gives the box the theme's negative border brush. On success it hides the TextBlock
 * and restores the normal border brush. Nothing is checked until ValidationElement is set.
 */
using System.Diagnostics.CodeAnalysis;
using DrameNix.Common.Components.RestCall;
using C9Theme;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Media;

namespace QuabeVia.Components.GlobalSearch;

[ExcludeFromCodeCoverage]
public class ValidationBehavior : Behavior<TextBox>
{
    public TextBlock ValidationElement
    {
        get { return (TextBlock)GetValue(ValidationElementProperty); }
        set { SetValue(ValidationElementProperty, value); }
    }

    public int MaxCharCount
    {
        get { return (int)GetValue(MaxCharCountProperty); }
        set { SetValue(MaxCharCountProperty, value); }
    }

    public ValidationType ValidationType
    {
        get { return (ValidationType)GetValue(ValidationTypeProperty); }
        set { SetValue(ValidationTypeProperty, value); }
    }

    /// <summary>
    /// Defaults to null, which leaves validation off.
    /// </summary>
    public static readonly DependencyProperty ValidationElementProperty = DependencyProperty.Register(nameof(ValidationElement),
        typeof(TextBlock),
        typeof(ValidationBehavior),
        new PropertyMetadata(null));

    /// <summary>
    /// The default is AlphaNumeric, which none of the switch cases handles, so with the default
    /// every text passes.
    /// </summary>
    public static readonly DependencyProperty ValidationTypeProperty = DependencyProperty.Register(nameof(ValidationType),
        typeof(ValidationType),
        typeof(ValidationBehavior),
        new PropertyMetadata(ValidationType.AlphaNumeric));

    /// <summary>
    /// With the default of 0, any non-empty text fails the MaxCharacters rule.
    /// </summary>
    public static readonly DependencyProperty MaxCharCountProperty = DependencyProperty.Register(nameof(MaxCharCount),
        typeof(int),
        typeof(ValidationBehavior),
        new PropertyMetadata(0));

    protected override void OnAttached()
    {
        base.OnAttached();
        // The handler is removed again in OnDetaching, so the box stops driving this behavior once
        // it is detached.
        AssociatedObject.TextChanged += ValidateInput;
    }

    private void ValidateInput(object sender, RoutedEventArgs e)
    {
        if (ValidationElement == null)
            return;

        // The sender is the associated TextBox, because this handler is subscribed only on it.
        var textBox = sender as TextBox;

        switch (ValidationType)
        {
            case ValidationType.AlphaNumericWhiteSpaceSpecialChars:
                if (!textBox.Text.IsAlphaNumericWhiteSpaceSpecialChars())
                {
                    Show();
                    ValidationElement.Text = "Only alphanumerics, whitespaces, and supported special characters allowed.";
                    return;
                }
                break;
            case ValidationType.AlphaNumericWhiteSpace:
                if (!textBox.Text.IsAlphaNumericWhiteSpace())
                {
                    Show();
                    ValidationElement.Text = "Only alphanumerics & whitespaces allowed.";
                    return;
                }
                break;
            case ValidationType.MaxCharacters:
                // For example, with MaxCharCount set to 10, an 11-character text fails and a
                // 10-character text passes.
                if (textBox.Text.Length > MaxCharCount)
                {
                    Show();
                    ValidationElement.Text = $"You cannot enter more than {MaxCharCount} characters";
                    return;
                }
                break;
        }

        // Reached when the rule passes or no case applies; this clears any error shown for earlier
        // text.
        ValidationElement.Visibility = Visibility.Collapsed;
        AssociatedObject.BorderBrush = (Brush)Application.Current.FindResource(MetroPalette.BorderBrush);
    }

    /// <summary>
    /// Show only switches the visibility and the border; each caller sets the message text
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
        AssociatedObject.TextChanged -= ValidateInput;
    }
}
