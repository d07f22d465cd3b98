/*
 * A TextBox that carries watermark settings for its template: the text, horizontal and vertical
 * alignment, and font style. It also has a HasText flag that is kept in step with Text after every
 * text change.
 */
using System.Windows;
using System.Windows.Controls;

namespace DrameNix.Common.Controls.WatermarkTextBoxControl
{
  public class WatermarkTextBox : TextBox
  {
    /// <summary>
    /// Defaults to null, so there is no watermark text unless one is set.
    /// </summary>
    public static readonly DependencyProperty WatermarkProperty = DependencyProperty.Register(
      nameof(Watermark),
      typeof(string),
      typeof(WatermarkTextBox),
      new PropertyMetadata(default(string)));

    public static readonly DependencyProperty WatermarkTextAlignmentProperty = DependencyProperty.Register(
      nameof(WatermarkTextAlignment),
      typeof(HorizontalAlignment),
      typeof(WatermarkTextBox),
      new PropertyMetadata(HorizontalAlignment.Left));

    public static readonly DependencyProperty WatermarkVerticalTextAlignmentProperty = DependencyProperty.Register(
      nameof(WatermarkVerticalTextAlignment),
      typeof(VerticalAlignment),
      typeof(WatermarkTextBox),
      new PropertyMetadata(VerticalAlignment.Center));

    /// <summary>
    /// default(FontStyle) is the normal, upright style.
    /// </summary>
    public static readonly DependencyProperty WatermarkTextFontStyleProperty = DependencyProperty.Register(
      nameof(WatermarkTextFontStyle),
      typeof(FontStyle),
      typeof(WatermarkTextBox),
      new PropertyMetadata(default(FontStyle)));

    public string Watermark
    {
      get => (string) GetValue(WatermarkProperty);
      set => SetValue(WatermarkProperty, value);
    }

    public HorizontalAlignment WatermarkTextAlignment
    {
      get => (HorizontalAlignment) GetValue(WatermarkTextAlignmentProperty);
      set => SetValue(WatermarkTextAlignmentProperty, value);
    }

    public VerticalAlignment WatermarkVerticalTextAlignment
    {
      get => (VerticalAlignment) GetValue(WatermarkVerticalTextAlignmentProperty);
      set => SetValue(WatermarkVerticalTextAlignmentProperty, value);
    }

    public FontStyle WatermarkTextFontStyle
    {
      get => (FontStyle) GetValue(WatermarkTextFontStyleProperty);
      set => SetValue(WatermarkTextFontStyleProperty, value);
    }

    /// <summary>
    /// Public and settable, but OnTextChanged overwrites it on every text change, so a value set
    /// from outside lasts only until the text next changes.
    /// </summary>
    public static readonly DependencyProperty HasTextProperty = DependencyProperty.Register(
      nameof(HasText),
      typeof(bool),
      typeof(WatermarkTextBox),
      new PropertyMetadata(false));

    public bool HasText
    {
      get => (bool) GetValue(HasTextProperty);
      set => SetValue(HasTextProperty, value);
    }

    protected override void OnTextChanged(TextChangedEventArgs e)
    {
      base.OnTextChanged(e);
      // Set after the base handling. Empty or null Text gives false, and any other text gives
      // true, even a single space.
      HasText = !string.IsNullOrEmpty(Text);
    }
  }
}
