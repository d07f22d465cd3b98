/*
 * Returns keyboard focus to the application's main window whenever the ContextMenu bound to this
 * behavior closes. Assigning the property subscribes to that menu's Closed event through the
 * change callback. Detaching unsubscribes from the menu the property holds at that moment.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace C9Theme;

public class ContextMenuCloseBehavior : Behavior<FrameworkElement>
{
    public static readonly DependencyProperty ContextMenuProperty = DependencyProperty
        .Register(nameof(ContextMenu), typeof(ContextMenu), typeof(ContextMenuCloseBehavior),
            new PropertyMetadata(null, PropertyChangedCallback));

    private static void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is ContextMenuCloseBehavior menuCloseBehavior)
        {
            menuCloseBehavior.SetupContextMenu(e.NewValue as ContextMenu);
        }
    }


    public ContextMenu ContextMenu
    {
        get => (ContextMenu)base.GetValue(ContextMenuProperty);
        set => base.SetValue(ContextMenuProperty, value);
    }


    private void SetupContextMenu(ContextMenu menu)
    {
        // A null menu, as when the property is cleared, subscribes nothing.
        if (menu is { })
        {
            menu.Closed += MenuOnClosed;
        }
    }

    protected override void OnDetaching()
    {
        base.OnDetaching();

        if (ContextMenu is { })
        {
            ContextMenu.Closed -= MenuOnClosed;
        }
    }

    private void MenuOnClosed(object sender, RoutedEventArgs e)
    {
        if (sender is ContextMenu)
        {
            // Focus goes to the main window, not back to the element that opened the menu; the
            // as-cast yields null when MainWindow is not set.
            Keyboard.Focus(Application.Current.MainWindow as UIElement);
        }
    }
}
