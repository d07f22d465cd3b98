/*
 * Runs a bound command when the right mouse button is released on the attached element with a
 * matching click count. It passes a separately bound parameter and can optionally mark the mouse
 * event handled.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace QuabeVia.Components.GlobalSearch
{
    public class RightClickBehavior : Behavior<FrameworkElement>
    {
        #region Public Properties

        public static readonly DependencyProperty TargetCommandProperty = DependencyProperty.Register("TargetCommand", typeof(ICommand), typeof(RightClickBehavior), new PropertyMetadata(default(ICommand)));
        public static readonly DependencyProperty TargetCommandParameterProperty = DependencyProperty.Register("TargetCommandParameter", typeof(object), typeof(RightClickBehavior), new PropertyMetadata(default(object)));
        /// <summary>
        /// Defaults to 1, so an ordinary single right-click fires the command.
        /// </summary>
        public static readonly DependencyProperty ClickCountProperty = DependencyProperty.Register("ClickCount", typeof(int), typeof(RightClickBehavior), new PropertyMetadata(1));
        /// <summary>
        /// This is a plain CLR property rather than a dependency property, so it can be set as a
        /// literal but cannot take a binding. It is false by default.
        /// </summary>
        public bool Handled { get; set; }

        public int ClickCount
        {
            get => (int)GetValue(ClickCountProperty);
            set => SetValue(ClickCountProperty, value);
        }

        public object TargetCommandParameter
        {
            get => GetValue(TargetCommandParameterProperty);
            set => SetValue(TargetCommandParameterProperty, value);
        }

        public ICommand TargetCommand
        {
            get => (ICommand)GetValue(TargetCommandProperty);
            set => SetValue(TargetCommandProperty, value);
        }

        #endregion Public Properties

        #region Overrides

        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.MouseRightButtonUp += AssociatedObjectOnMouseRightDown;
        }

        #endregion Overrides

        #region Private Methods

        private void AssociatedObjectOnMouseRightDown(object sender, MouseButtonEventArgs e)
        {
            // The comparison is exact: with ClickCount 1, an event that reports 2 clicks does not
            // run the command.
            if (e.ClickCount == ClickCount)
            {
                TargetCommand?.Execute(TargetCommandParameter);
                // Handled takes effect only after a matching click, so unmatched clicks always
                // pass through unhandled.
                if (Handled)
                {
                    e.Handled = true;
                }
            }
        }

        #endregion Private Methods
    }
}
