/*
 * Attaches to a TextBox so that each change of the bindable Notified flag moves the caret to the
 * end of the text and then focuses the box. The static change callback passes the old and new
 * values to the behavior instance, which acts only while it is attached.
 */
namespace QuabeVia.Components.GlobalSearch
{
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Interactivity;

  public class MoveCaretBehavior : Behavior<TextBox>
  {
    public static readonly DependencyProperty NotifiedProperty = DependencyProperty.Register(
      "Notified",
      typeof(bool),
      typeof(MoveCaretBehavior),
      new PropertyMetadata(
        false,
        new PropertyChangedCallback(PropertyChangedCallback)));

    public bool Notified
    {
      get => (bool) GetValue(NotifiedProperty);
      set => this.SetValue(NotifiedProperty, value);
    }

    private static void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      if (d is MoveCaretBehavior behavior)
      {
        behavior.OnNotifiedChanged((bool) e.OldValue, (bool) e.NewValue);
      }
    }

    private void OnNotifiedChanged(bool eOldValue, bool eNewValue)
    {
      if (this.AssociatedObject != null && eNewValue != eOldValue)
      {
        // Text.Length puts the caret after the last character; for empty text this is 0.
        this.AssociatedObject.CaretIndex = this.AssociatedObject.Text.Length;
      
        // Focus is queued on the dispatcher instead of being set directly, so it runs after the
        // current work on the UI thread.
        this.Dispatcher.BeginInvoke(new System.Action(() =>
        {
          this.AssociatedObject.Focus();
        }));
      }
    }
  }
}
