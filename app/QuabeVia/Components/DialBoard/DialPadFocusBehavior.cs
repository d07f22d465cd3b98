/*
 * Moves keyboard focus into the attached TextBox when it is loaded and again each time it becomes
 * visible, but only while ShouldFocus is true; otherwise it executes SetFocusOnLoadCommand with
 * true instead. Both triggers are subscribed in OnAttached and removed in OnDetaching, and both
 * use the same two-way decision. Focus calls are queued on the dispatcher rather than made inline.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace QuabeVia.Components.DialBoard
{
    [ExcludeFromCodeCoverage]
    internal class DialPadFocusBehavior : Behavior<TextBox>
    {
        /// <summary>
        /// Null by default; while it stays null, the non-focusing branches do nothing.
        /// </summary>
        public static readonly DependencyProperty SetFocusOnLoadCommandDependencyProperty = DependencyProperty.Register(
            nameof(SetFocusOnLoadCommand),
            typeof(ICommand),
            typeof(DialPadFocusBehavior),
            new PropertyMetadata(null));

        /// <summary>
        /// Defaults to false, so unless set, the behavior only executes the command and never moves
        /// focus.
        /// </summary>
        public static readonly DependencyProperty ShouldFocusProperty = DependencyProperty.Register(
            nameof(ShouldFocus), typeof(bool), typeof(DialPadFocusBehavior), new PropertyMetadata(false));

        public ICommand SetFocusOnLoadCommand
        {
            get => (ICommand)GetValue(SetFocusOnLoadCommandDependencyProperty);
            set => SetValue(SetFocusOnLoadCommandDependencyProperty, value);
        }

        public bool ShouldFocus
        {
            get => (bool)GetValue(ShouldFocusProperty);
            set => SetValue(ShouldFocusProperty, value);
        }

        TextBox AssociatedTextBox => this.AssociatedObject;

        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedTextBox.IsVisibleChanged += this.OnAssociatedTextBoxVisible;

            this.AssociatedObject.Loaded += this.AssociatedObjectOnLoaded;
        }

        protected override void OnDetaching()
        {
            AssociatedTextBox.IsVisibleChanged -= this.OnAssociatedTextBoxVisible;

            this.AssociatedObject.Loaded -= this.AssociatedObjectOnLoaded;

            base.OnDetaching();
        }

        /// <summary>
        /// IsVisibleChanged fires on both show and hide; only the change to visible acts. Focus is
        /// queued with BeginInvoke so it runs after the work already pending on the dispatcher,
        /// such as the layout pass for the visibility change.
        /// </summary>
        private void OnAssociatedTextBoxVisible(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (AssociatedTextBox.IsVisible)
            {
                if (ShouldFocus)
                {
                    this.AssociatedObject.Dispatcher.BeginInvoke(new System.Action(() =>
                    {
                        AssociatedTextBox.Focus();
                        Keyboard.Focus(AssociatedTextBox);
                    }));
                }
                else
                {
                    SetFocusOnLoadCommand?.Execute(true);
                }
            }
        }

        /// <summary>
        /// Same decision as the visibility handler, made once at load; if the box also becomes
        /// visible afterwards, the focus request or command can run twice.
        /// </summary>
        private void AssociatedObjectOnLoaded(object sender, RoutedEventArgs e)
        {
            if (ShouldFocus)
            {
                this.AssociatedObject.Dispatcher.BeginInvoke(new System.Action(() =>
                    {
                        this.AssociatedObject.Focus();
                        Keyboard.Focus(AssociatedTextBox);
                    }));
            }
            else
            {
                SetFocusOnLoadCommand?.Execute(true);
            }
        }
    }
}
