/*
 * A TextBox that, when Escape is pressed while it is focused, consumes the key and moves focus
 * away from itself. It first tries moving focus upward, then the first visible focusable Decorator
 * or Panel under its parent, then one under the main window. The key handler is attached on Loaded
 * and removed on Unloaded.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Application = System.Windows.Application;

namespace DrameNix.Common.Controls.SearchControl
{
  public class EscapableTextBox : TextBox
  {
    private const byte MaxDepth = 10;

    public static readonly DependencyProperty UnfocusOnEscapeProperty = DependencyProperty.Register(
      nameof(UnfocusOnEscape),
      typeof(bool),
      typeof(EscapableTextBox),
      new PropertyMetadata(true));
    
    public bool UnfocusOnEscape
    { 
      get => (bool) GetValue(UnfocusOnEscapeProperty);
      set => SetValue(UnfocusOnEscapeProperty, value);
    }

    public EscapableTextBox()
    {
      if (!UnfocusOnEscape)
      {
        return;
      }
      Loaded += OnLoaded;
      Unloaded += OnUnloaded;
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
      PreviewKeyDown += OnEscMoveFocusToNonControlElement;
    }

    private void OnUnloaded(object sender, RoutedEventArgs e)
    {
      PreviewKeyDown -= OnEscMoveFocusToNonControlElement;
    }

    private void OnEscMoveFocusToNonControlElement(object sender, KeyEventArgs e)
    {
      if (e.Key != Key.Escape || !IsFocused)
      {
        return;
      }
      // Marked handled before any attempt, so Escape is consumed even if no focus move succeeds.
      e.Handled = true;

      if (MoveFocus(new TraversalRequest(FocusNavigationDirection.Up)))
      {
        return;
      }

      if (GetFirstFocusableElement(Parent)?.Focus() ?? false)
      {
        return;
      }

      var mainWindow = Application.Current.MainWindow;
      //shouldn't have to traverse down, but this is just in case
      GetFirstFocusableElement(mainWindow)?.Focus();
    }

    /// <summary>
    /// Depth-first search that returns the first qualifying element, counting the ancestor itself.
    /// Elements down to depth 11 are tested, but children are only visited from depths up to
    /// MaxDepth (10). A null ancestor yields null.
    /// </summary>
    private static UIElement GetFirstFocusableElement(DependencyObject ancestor, uint currentDepth = 0)
    {
      var asFocusable = TryGetAsFocusableElement(ancestor);
      if (asFocusable != null)
      {
        return asFocusable;
      }

      if (ancestor == null || currentDepth > MaxDepth)
      {
        return null;
      }

      var childrenCount = VisualTreeHelper.GetChildrenCount(ancestor);
      for (var i = 0; i < childrenCount; i++)
      {
        var visual = VisualTreeHelper.GetChild(ancestor, i);
        var focusableElement = GetFirstFocusableElement(visual, currentDepth + 1);
        if (focusableElement != null)
        {
          return focusableElement;
        }
      }

      return null;
    }

    /// <summary>
    /// Only visible, focusable Decorators and Panels qualify, so focus lands on a layout container.
    /// </summary>
    private static UIElement TryGetAsFocusableElement(DependencyObject obj)
    {
      if (obj is UIElement uiElement
          && uiElement.IsVisible
          && uiElement.Focusable
          && (uiElement is Decorator || uiElement is Panel))
      {
        return uiElement;
      }
      return null;
    }

  }
}
