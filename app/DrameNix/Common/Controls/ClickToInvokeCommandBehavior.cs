/*
 * Two behaviours run a bound command from mouse clicks on a FrameworkElement. Each subscribes to a
 * mouse event when attached and compares the event's click count with ClickCount. For a double
 * click the first press reports 1 and the second reports 2, so a ClickCount of 1 fires on the
 * first press and a ClickCount of 2 fires on the second. The first behaviour listens to MouseDown
 * for any button. The second listens to the left-button release and can mark the event handled.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;


namespace DrameNix.Common.Controls
{
    public class ClickToInvokeCommandBehavior : Behavior<FrameworkElement>
    {
        #region Properties

        public int ClickCount
        {
            get { return (int)GetValue(ClickCountProperty); }
            set { SetValue(ClickCountProperty, value); }
        }

        public object TargetCommandParameter
        {
            get { return GetValue(TargetCommandParameterProperty); }
            set { SetValue(TargetCommandParameterProperty, value); }
        }

        public ICommand TargetCommand
        {
            get { return (ICommand)base.GetValue(TargetCommandProperty); }
            set { base.SetValue(TargetCommandProperty, value); }
        }
        #endregion

        #region Overrides

        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.MouseDown += AssociatedObjectOnMouseDown;
        }

        #endregion

        #region Private Methods

        private void AssociatedObjectOnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // The counts must match exactly; a triple click with ClickCount 2 fires only on its
            // second press.
            if (e.ClickCount == ClickCount)
            {
                // A null TargetCommand turns a matching click into a no-op.
                TargetCommand?.Execute(TargetCommandParameter);
            }
        }

        #endregion

        #region Dependency Properties

        /// <summary>
        /// The registered names match the CLR wrappers, which only call GetValue and SetValue, so
        /// XAML bindings and code see the same value.
        /// </summary>
        public static readonly DependencyProperty TargetCommandProperty =
            DependencyProperty.Register("TargetCommand", typeof(ICommand), typeof(ClickToInvokeCommandBehavior), new PropertyMetadata(null));

        public static readonly DependencyProperty TargetCommandParameterProperty =
            DependencyProperty.Register("TargetCommandParameter", typeof(object), typeof(ClickToInvokeCommandBehavior), new PropertyMetadata(null));

        /// <summary>
        /// Defaults to 1, so with no ClickCount set the command fires on single clicks.
        /// </summary>
        public static readonly DependencyProperty ClickCountProperty =
            DependencyProperty.Register("ClickCount", typeof(int), typeof(ClickToInvokeCommandBehavior), new PropertyMetadata(1));
        #endregion
    }

    public class ClickToInvokeCommandMouseUpBehavior : Behavior<FrameworkElement>
    {
        #region Properties

        /// <summary>
        /// A plain CLR property, not a dependency property, so it can be set in XAML as a literal
        /// but cannot be a binding target.
        /// </summary>
        public bool Handled { get; set; }

        public int ClickCount
        {
            get { return (int)GetValue(ClickCountProperty); }
            set { SetValue(ClickCountProperty, value); }
        }

        public object TargetCommandParameter
        {
            get { return GetValue(TargetCommandParameterProperty); }
            set { SetValue(TargetCommandParameterProperty, value); }
        }

        public ICommand TargetCommand
        {
            get { return (ICommand)base.GetValue(TargetCommandProperty); }
            set { base.SetValue(TargetCommandProperty, value); }
        }
        #endregion

        #region Overrides

        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.MouseLeftButtonUp += AssociatedObjectOnMouseDown;
        }

        #endregion

        #region Private Methods

        private void AssociatedObjectOnMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == ClickCount)
            {
                TargetCommand?.Execute(TargetCommandParameter);
                // The event is marked handled only after a matching click and a command run that
                // returns normally, which stops it routing further.
                if (Handled)
                {
                    e.Handled = true;
                }
            }
        }

        #endregion

        #region Dependency Properties

        /// <summary>
        /// These are registered under this class as owner, so the same names do not clash with the
        /// first behaviour's registrations.
        /// </summary>
        public static readonly DependencyProperty TargetCommandProperty =
            DependencyProperty.Register("TargetCommand", typeof(ICommand), typeof(ClickToInvokeCommandMouseUpBehavior), new PropertyMetadata(null));

        public static readonly DependencyProperty TargetCommandParameterProperty =
            DependencyProperty.Register("TargetCommandParameter", typeof(object), typeof(ClickToInvokeCommandMouseUpBehavior), new PropertyMetadata(null));

        public static readonly DependencyProperty ClickCountProperty =
            DependencyProperty.Register("ClickCount", typeof(int), typeof(ClickToInvokeCommandMouseUpBehavior), new PropertyMetadata(1));


        #endregion
    }
}
