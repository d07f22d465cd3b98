/*
 * Runs a bound command whenever the attached ComboBox's drop-down closes, passing the bound
 * parameter.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace QuabeVia.Components.DialBoard.ButtonContextMenu
{
    [ExcludeFromCodeCoverage]
    public class ComboBoxDropDownChangeCommandBehavior : Behavior<ComboBox>
    {
        #region Properties

        public ICommand TargetCommand
        {
            get { return (ICommand)GetValue(TargetCommandProperty); }
            set { SetValue(TargetCommandProperty, value); }
        }

        public object TargetCommandParameter
        {
            get { return GetValue(TargetCommandParameterProperty); }
            set { SetValue(TargetCommandParameterProperty, value); }
        }

        #endregion

        #region Dependency Properties

        public static readonly DependencyProperty TargetCommandProperty =
            DependencyProperty.Register("TargetCommand", typeof(ICommand), typeof(ComboBoxDropDownChangeCommandBehavior),
                new PropertyMetadata(null));

        /// <summary>
        /// The parameter is typed object, so any bound value passes unchanged to the command.
        /// </summary>
        public static readonly DependencyProperty TargetCommandParameterProperty =
            DependencyProperty.Register("TargetCommandParameter", typeof(object),
                typeof(ComboBoxDropDownChangeCommandBehavior), new PropertyMetadata(null));

        #endregion

        #region Protected Methods

        protected override void OnAttached()
        {
            base.OnAttached();
            // DropDownClosed fires every time the list closes, whether or not the selection
            // changed, so the command must cope with being run without a new choice.
            AssociatedObject.DropDownClosed += DropDownClosed;
        }

        private void DropDownClosed(object sender, EventArgs eventArgs)
        {
            // Execute is called directly, without a CanExecute check. When no command is bound,
            // the close is ignored.
            TargetCommand?.Execute(TargetCommandParameter);
        }

        #endregion
    }
}
