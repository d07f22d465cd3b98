/*
 * Runs one of two commands whenever the attached element's visibility flips: InvisibleCommand when
 * the element becomes hidden, VisibleCommand when it becomes shown. The handler is subscribed on
 * attach and removed on detach, so a detached behavior no longer receives the element's visibility
 * changes.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace QuabeVia.Components.Settings
{
    [ExcludeFromCodeCoverage]
    public class VisibilityCommandBehavior : Behavior<FrameworkElement>
    {
        public static readonly DependencyProperty InvisibleCommandProperty = DependencyProperty.Register(
            "InvisibleCommand", typeof(ICommand), typeof(VisibilityCommandBehavior), new PropertyMetadata(null));

        public ICommand InvisibleCommand
        {
            get => (ICommand)GetValue(InvisibleCommandProperty);
            set => SetValue(InvisibleCommandProperty, value);
        }

        public static readonly DependencyProperty VisibleCommandProperty = DependencyProperty.Register(
            "VisibleCommand", typeof(ICommand), typeof(VisibilityCommandBehavior), new PropertyMetadata(null));

        public ICommand VisibleCommand
        {
            get => (ICommand)GetValue(VisibleCommandProperty);
            set => SetValue(VisibleCommandProperty, value);
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.IsVisibleChanged += AssociatedObjectOnIsVisibleChanged;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.IsVisibleChanged -= AssociatedObjectOnIsVisibleChanged;
        }

        private void AssociatedObjectOnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            // The element's current IsVisible decides which command runs. Each command is
            // optional, is executed with a null parameter, and its CanExecute is not checked
            // first.
            if (!AssociatedObject.IsVisible) { InvisibleCommand?.Execute(null); }

            if (AssociatedObject.IsVisible) { VisibleCommand?.Execute(null); }
        }
    }
}
