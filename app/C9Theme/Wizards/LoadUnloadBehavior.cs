/*
 * Binds two commands to an element's lifetime: VisibleCommand runs on each Loaded event and
 * InvisibleCommand on each Unloaded event, both with a null parameter. A command left unset is
 * skipped, and CanExecute is not consulted.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace C9Theme.Wizards;

[ExcludeFromCodeCoverage]
public class LoadUnloadBehavior : Behavior<FrameworkElement>
{
    public static readonly DependencyProperty InvisibleCommandProperty = DependencyProperty
        .Register(nameof(InvisibleCommand), typeof(ICommand), typeof(LoadUnloadBehavior),
            new PropertyMetadata(null));

    public static readonly DependencyProperty VisibleCommandProperty = DependencyProperty
        .Register(nameof(VisibleCommand), typeof(ICommand), typeof(LoadUnloadBehavior),
            new PropertyMetadata(null));


    public ICommand InvisibleCommand
    {
        get => (ICommand)GetValue(InvisibleCommandProperty);
        set => SetValue(InvisibleCommandProperty, value);
    }

    public ICommand VisibleCommand
    {
        get => (ICommand)GetValue(VisibleCommandProperty);
        set => SetValue(VisibleCommandProperty, value);
    }


    protected override void OnAttached()
    {
        base.OnAttached();
        // Handlers are attached only here, so commands fire only for events raised after the
        // behavior is attached.
        AssociatedObject.Loaded += Loaded;
        AssociatedObject.Unloaded += Unloaded;
    }

    private void Unloaded(object sender, RoutedEventArgs e)
    {
        // Loaded and Unloaded can each fire more than once for one element, and each occurrence
        // runs its command again.
        InvisibleCommand?.Execute(null);
    }

    private void Loaded(object sender, RoutedEventArgs e)
    {
        VisibleCommand?.Execute(null);
    }
}
