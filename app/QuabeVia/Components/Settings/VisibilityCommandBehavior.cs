/*
 * Attached behavior that turns an element's visibility changes into commands: VisibleCommand runs
 * when the element becomes visible, and InvisibleCommand runs when it stops being visible.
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
        /// <summary>
        /// Registered as dependency properties so the commands can be bound from XAML. Both default
        /// to null, which means nothing runs.
        /// </summary>
        public static readonly DependencyProperty InvisibleCommandProperty =
            DependencyProperty.Register("InvisibleCommand", typeof(ICommand), typeof(VisibilityCommandBehavior), new PropertyMetadata(null));

        public static readonly DependencyProperty VisibleCommandProperty =
            DependencyProperty.Register("VisibleCommand", typeof(ICommand), typeof(VisibilityCommandBehavior), new PropertyMetadata(null));

        public ICommand InvisibleCommand
        {
            get
            {
                return (ICommand)GetValue(InvisibleCommandProperty);
            }
            set
            {
                SetValue(InvisibleCommandProperty, value);
            }
        }

        public ICommand VisibleCommand
        {
            get
            {
                return (ICommand)GetValue(VisibleCommandProperty);
            }
            set
            {
                SetValue(VisibleCommandProperty, value);
            }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            // The subscription lasts from attach to detach, and OnDetaching removes the same
            // handler.
            AssociatedObject.IsVisibleChanged += AssociatedObjectOnIsVisibleChanged;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.IsVisibleChanged -= AssociatedObjectOnIsVisibleChanged;
        }

        /// <summary>
        /// Reads IsVisible after the change. Each command is executed with a null parameter and
        /// CanExecute is not consulted, so a command must cope with running while it reports false.
        /// </summary>
        private void AssociatedObjectOnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            if (AssociatedObject.IsVisible == false)
            {
                InvisibleCommand?.Execute(null);
            }

            if (AssociatedObject.IsVisible)
            {
                VisibleCommand?.Execute(null);
            }
        }
    }
}
