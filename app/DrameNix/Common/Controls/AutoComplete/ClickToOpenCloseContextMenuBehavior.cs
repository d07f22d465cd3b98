/*
 * Lets a Button toggle an AutoCompleteTextBox's IsOpen without reopening it on a click that just
 * closed TargetContextMenu. PreviewMouseLeftButtonDown flags _buttonHit, the menu's Closed event
 * turns that into _hitClose, and Click toggles only when _hitClose is false. Click then resets
 * both flags for the next press.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using MahApps.Metro.Controls;

namespace DrameNix.Common.Controls.AutoComplete
{
    public class ClickToOpenCloseContextMenuBehavior : Behavior<Button>
    {
        private bool _buttonHit;
        /// <summary>
        /// Set when the menu closed between the button's mouse down and its Click.
        /// </summary>
        private bool _hitClose;
        
        public static readonly DependencyProperty AutoCompleteTextBoxProperty = DependencyProperty.Register(
            "AutoCompleteTextBox", typeof (AutoCompleteTextBox), typeof (ClickToOpenCloseContextMenuBehavior), new PropertyMetadata(default(AutoCompleteTextBox)));
        
        public static readonly DependencyProperty TargetContextMenuProperty = DependencyProperty.Register(
            "TargetContextMenu", typeof (ContextMenu), typeof (ClickToOpenCloseContextMenuBehavior), new PropertyMetadata(default(ContextMenu)));
        
        public ContextMenu TargetContextMenu
        {
            get { return (ContextMenu)GetValue(TargetContextMenuProperty); }
            set { SetValue(TargetContextMenuProperty, value); }
        }
        
        public AutoCompleteTextBox AutoCompleteTextBox
        {
            get { return (AutoCompleteTextBox)GetValue(AutoCompleteTextBoxProperty); }
            set { SetValue(AutoCompleteTextBoxProperty, value); }
        }
        
        protected override void OnAttached()
        {
            base.OnAttached();
            
            this.AssociatedObject.PreviewMouseLeftButtonDown += this.AssociatedObjectOnPreviewMouseLeftButtonDown;
            this.AssociatedObject.Click += this.AssociatedObjectOnClick;

            // TargetContextMenu must already be set when the behavior attaches, since its Closed
            // event is subscribed here.
            TargetContextMenu.Closed += TargetContextMenuOnClosed;
        }

        private void AssociatedObjectOnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _buttonHit = true;
        }

        private void AssociatedObjectOnClick(object sender, RoutedEventArgs e)
        {
            if (AutoCompleteTextBox != null)
            {
                if (!_hitClose)
                {
                    this.AutoCompleteTextBox.IsOpen = !this.AutoCompleteTextBox.IsOpen;
                }
            }
            _buttonHit = false;
            _hitClose = false;
        }

        private void TargetContextMenuOnClosed(object sender, RoutedEventArgs e)
        {
            // Only a close caused during a button press is recorded; closes from elsewhere leave
            // the next click free to toggle.
            if(_buttonHit)
            {
                _hitClose = true;
            }
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
        }
    }
}
