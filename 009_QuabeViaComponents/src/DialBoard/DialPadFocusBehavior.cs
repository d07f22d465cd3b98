/*
 * Moves keyboard focus into a text box when it loads or becomes visible, or hands that request to
 * a bound command instead. The Loaded path and the IsVisibleChanged path apply the same rule. When
 * ShouldFocus is true, the focus call is queued on the dispatcher. Otherwise SetFocusOnLoadCommand
 * runs with true as its argument. Handlers are wired in OnAttached and removed in OnDetaching, so
 * the text box's events no longer reach the behavior after it detaches.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace QuabeVia.Components.DialBoard
{
    /// <summary>
    /// this behavior sets focus on the associated textbox when it is loaded or becomes visible, or else asks the bound command to do it.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal class DialPadFocusBehavior : Behavior<TextBox>
    {
        /// <summary>
        /// Command run with argument true whenever the box loads or becomes visible while
        /// ShouldFocus is false; a null command means nothing happens.
        /// </summary>
        public static readonly DependencyProperty SetFocusOnLoadCommandDependencyProperty = DependencyProperty.Register(
            "SetFocusOnLoadCommand", typeof (ICommand), typeof (DialPadFocusBehavior), new PropertyMetadata(default(ICommand)));

        public ICommand SetFocusOnLoadCommand
        {
            get => (ICommand) GetValue(SetFocusOnLoadCommandDependencyProperty);
            set => SetValue(SetFocusOnLoadCommandDependencyProperty, value);
        }

        /// <summary>
        /// Selects the path: true focuses the text box directly, false delegates to
        /// SetFocusOnLoadCommand. Defaults to false.
        /// </summary>
        public static readonly DependencyProperty ShouldFocusProperty = DependencyProperty.Register(
            "ShouldFocus", typeof (bool), typeof (DialPadFocusBehavior), new PropertyMetadata(default(bool)));

        public bool ShouldFocus
        {
            get => (bool) GetValue(ShouldFocusProperty);
            set => SetValue(ShouldFocusProperty, value);
        }
        
        private TextBox AssociatedTextBox => AssociatedObject;

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedTextBox.IsVisibleChanged += OnAssociatedTextBoxVisible;
            AssociatedObject.Loaded += AssociatedObjectOnLoaded;
        }

        protected override void OnDetaching()
        {
            AssociatedTextBox.IsVisibleChanged -= OnAssociatedTextBoxVisible;
            AssociatedObject.Loaded -= AssociatedObjectOnLoaded;
            base.OnDetaching();
        }
        
        private void OnAssociatedTextBoxVisible(object sender, DependencyPropertyChangedEventArgs e)
        {   
            // IsVisibleChanged fires on both show and hide, so this check limits the work to the
            // moment the box has just become visible.
            if (AssociatedTextBox.IsVisible)
            {
                if (ShouldFocus)
                {
                    // Queued rather than called directly, so focus is set after the handler that
                    // raised this event has returned.
                    AssociatedObject.Dispatcher.BeginInvoke(new Action(() =>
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
        
        private void AssociatedObjectOnLoaded(object sender, RoutedEventArgs e)
        {   
                if (ShouldFocus)
                {
                    AssociatedObject.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        AssociatedObject.Focus();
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
