/*
 * A WPF control that keeps a committed string in Text and a draft copy in EditingText, and lets a
 * templated text box edit the draft. Setting EditingText always recomputes IsEditing as whether
 * the draft differs from Text. OnApplyTemplate wires the template's save button and text box.
 * Return or a press on the save button commits by copying the draft into Text and moving focus to
 * an ancestor. Escape, loss of focus, a visibility change while editing, or a new Page copies Text
 * back over the draft.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using JetBrains.Annotations;

namespace DrameNix.Common.Controls.EditableTextBlock
{
    public class EditableTextBlockControl : Control, INotifyPropertyChanged
    {
    #region Fields
        /// <summary>
        /// Template parts found in OnApplyTemplate; either may stay null when the template lacks
        /// that named element.
        /// </summary>
        private Button _saveButton;
        private TextBox _customPageNameTextBox;
        private string _editingText;
        private int _page;
    #endregion

    #region Public Properties

        /// <summary>
        /// The change callback passes the value on through the CLR setter, which stores the same
        /// value and raises PropertyChanged for listeners of this class's own event.
        /// </summary>
        public static readonly DependencyProperty DefaultTextProperty = DependencyProperty.Register(
            "DefaultText", typeof (string), typeof (EditableTextBlockControl), new PropertyMetadata(null, OnDefaultChanged));

        /// <summary>
        /// The CLR Page property reads the _page field, not this dependency property, so
        /// OnPageChanged copies each new value into it.
        /// </summary>
        public static readonly DependencyProperty PageProperty = DependencyProperty.Register(
            "Page", typeof (int), typeof (EditableTextBlockControl), new PropertyMetadata(0, OnPageChanged));

        /// <summary>
        /// Binds two-way by default, and OnTextChanged routes outside changes through the Text
        /// setter so the draft follows them.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text", typeof (string), typeof (EditableTextBlockControl), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnTextChanged));

        public static readonly DependencyProperty IsEditingProperty = DependencyProperty.Register(
            "IsEditing", typeof (bool), typeof (EditableTextBlockControl), new PropertyMetadata(false));

        public static readonly DependencyProperty IsFocusedProperty = DependencyProperty.Register(
            "IsFocused", typeof (bool), typeof (EditableTextBlockControl), new PropertyMetadata(false));

        public bool IsEditing
        {
            get { return (bool) GetValue(IsEditingProperty); }
            set { SetValue(IsEditingProperty, value); }
        }

        public bool IsFocused
        {
            get { return (bool) GetValue(IsFocusedProperty); }
            set { SetValue(IsFocusedProperty, value); }
        }

        public string DefaultText
        {
            get { return (string) GetValue(DefaultTextProperty); }
            set
            {
                SetValue(DefaultTextProperty, value);
                RaisePropertyChanged(nameof(DefaultText));
            }
        }

        public string Text
        {
            get { return (string) GetValue(TextProperty); }
            set
            {
                SetValue(TextProperty, value);
                // Overwriting the draft here makes IsEditing false after every assignment to Text.
                EditingText = value;
            }
        }

        public string EditingText
        {
            get { return _editingText; }
            set
            {
                if (value != _editingText)
                {
                    _editingText = value;
                    RaisePropertyChanged(nameof(EditingText));
                }
                // Runs even when the draft is unchanged, so IsEditing stays correct after Text
                // moves. For example, with Text "A", a draft of "AB" gives true, and setting "A"
                // again gives false.
                IsEditing = EditingText != Text;
            }
        }

        public int Page
        {
            get { return _page; }
            set
            {
                if (_page != value)
                {
                    _page = value;
                    // Switching pages discards any unsaved draft.
                    EditingText = Text;
                }
            }
        }
        #endregion

    #region Functions

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // A missing part is skipped, so the control still renders but that interaction does
            // nothing.
            _saveButton = Template.FindName("SaveButton", this) as Button;
            if (_saveButton != null)
                _saveButton.PreviewMouseDown += SaveButtonOnMouseDown;
            _customPageNameTextBox = Template.FindName("CustomPageName", this) as TextBox;
            if (_customPageNameTextBox != null)
            {
                _customPageNameTextBox.PreviewKeyDown += OnKeyDown;
                _customPageNameTextBox.GotFocus += GotFocusHandler;
                _customPageNameTextBox.LostFocus += LostFocusHandler;
                _customPageNameTextBox.IsVisibleChanged += OnIsVisibleChanged;
            }
        }

        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Fires on both hide and show; it resets only when a draft differs from Text.
            if (IsEditing)
                CancelEditedText();
        }

        private void GotFocusHandler(object sender, RoutedEventArgs e)
        {
            IsFocused = true;
            // Queued on the dispatcher so the selection is made after the current focus event has
            // finished being handled.
            Dispatcher.BeginInvoke((System.Action) (() => { _customPageNameTextBox.SelectAll(); }));
        }

        private void LostFocusHandler(object sender, RoutedEventArgs e)
        {
            // Any focus loss discards the draft. ConfirmEditedText therefore sets Text before it
            // moves focus, so this reset finds nothing to lose.
            CancelEditedText();
            IsFocused = false;
        }

        private void SaveButtonOnMouseDown(object sender, MouseButtonEventArgs e)
        {
            ConfirmEditedText();
            // Marks the press handled so it doesn't continue along its normal routing.
            e.Handled = true;
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                ConfirmEditedText();
            else if (e.Key == Key.Escape)
                CancelEditedText();
        }

        private void ConfirmEditedText()
        {
            Text = EditingText;
            // Walks up from the text box's logical parent through visual parents and focuses the
            // first focusable UIElement. If none is found, focus stays where it is.
            _customPageNameTextBox = Template.FindName("CustomPageName", this) as TextBox;
            DependencyObject dependencyObject = _customPageNameTextBox?.Parent;
            while (dependencyObject != null)
            {
                var element = dependencyObject as UIElement;
                if (element != null && element.Focusable)
                {
                    element.Focus();
                    break;
                }
                dependencyObject = VisualTreeHelper.GetParent(dependencyObject);
            }
        }

        private void CancelEditedText()
        {
            // Restoring the draft from Text also clears IsEditing through the EditingText setter.
            EditingText = Text;
        }

    #endregion

    #region CLR Events

        public event PropertyChangedEventHandler PropertyChanged;

    #endregion

    #region Event Handlers

        [NotifyPropertyChangedInvocator]
        protected virtual void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Raises only this class's own event; dependency property changes are not reported
            // here unless a setter calls this method.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private static void OnTextChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            var buttonControl = dependencyObject as EditableTextBlockControl;
            if (buttonControl != null)
                buttonControl.Text = args.NewValue as string;
        }

        private static void OnDefaultChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            var buttonControl = dependencyObject as EditableTextBlockControl;
            if (buttonControl != null)
                buttonControl.DefaultText = args.NewValue as string;
        }

        private static void OnPageChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            var buttonControl = dependencyObject as EditableTextBlockControl;
            int page;
            // The new value is an int, so parsing its string form gives the same number, e.g. 3
            // yields "3" and then 3.
            if (buttonControl != null && int.TryParse(args.NewValue.ToString(), out page))
                buttonControl.Page = page;
        }

    #endregion
    }
}
