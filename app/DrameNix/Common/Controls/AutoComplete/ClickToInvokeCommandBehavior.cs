/*
 * Two behaviors that run a bound command with a bound parameter when the element they are attached
 * to gets the configured number of clicks. ClickToInvokeCommandBehavior reacts to MouseDown from
 * any mouse button, while ClickToInvokeCommandMouseUpBehavior reacts to the left-button release
 * and can mark that event handled. Both compare the event's ClickCount with their own ClickCount
 * property, which defaults to 1, and do nothing when no command is bound.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace DrameNix.Common.Controls.AutoComplete
{
    public class ClickToInvokeCommandBehavior : Behavior<FrameworkElement>
    {
        public static readonly DependencyProperty TargetCommandProperty = DependencyProperty.Register(
            "TargetCommand", typeof(ICommand), typeof(ClickToInvokeCommandBehavior), new PropertyMetadata(default(ICommand))
        );

        public ICommand TargetCommand
        {
            get => (ICommand)GetValue(TargetCommandProperty);
            set => SetValue(TargetCommandProperty, value);
        }

        public static readonly DependencyProperty TargetCommandParameterProperty = DependencyProperty.Register(
            "TargetCommandParameter", typeof(object), typeof(ClickToInvokeCommandBehavior), new PropertyMetadata(default(object))
        );

        public object TargetCommandParameter
        {
            get => GetValue(TargetCommandParameterProperty);
            set => SetValue(TargetCommandParameterProperty, value);
        }

        public static readonly DependencyProperty ClickCountProperty = DependencyProperty.Register(
            "ClickCount", typeof(int), typeof(ClickToInvokeCommandBehavior), new PropertyMetadata(1)
        );

        /// <summary>
        /// Must equal the event's count exactly. With 2, the first press of a double click (count
        /// 1) is ignored, the second (count 2) runs the command, and a third press runs nothing.
        /// </summary>
        public int ClickCount
        {
            get => (int)GetValue(ClickCountProperty);
            set => SetValue(ClickCountProperty, value);
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            // MouseDown is raised for every mouse button, so a right or middle click with the
            // matching count also runs the command.
            AssociatedObject.MouseDown += AssociatedObjectOnMouseDown;
        }

        private void AssociatedObjectOnMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == ClickCount)
            {
                TargetCommand?.Execute(TargetCommandParameter);
            }
        }
    }
    
    /// <summary>
    /// Left-button-up variant of the behavior above, with an option to stop the event from routing
    /// further.
    /// </summary>
    public class ClickToInvokeCommandMouseUpBehavior : Behavior<FrameworkElement>
    {
        /// <summary>
        /// When true, a release that ran the command is marked handled, so ancestors' handlers not
        /// registered for handled events do not see it. Releases that did not match are never
        /// marked.
        /// </summary>
        public bool Handled { get; set; } = false;
        
        public static readonly DependencyProperty TargetCommandProperty = DependencyProperty.Register(
            "TargetCommand", typeof(ICommand), typeof(ClickToInvokeCommandMouseUpBehavior), new PropertyMetadata(default(ICommand))
        );

        public ICommand TargetCommand
        {
            get => (ICommand)GetValue(TargetCommandProperty);
            set => SetValue(TargetCommandProperty, value);
        }

        public static readonly DependencyProperty TargetCommandParameterProperty = DependencyProperty.Register(
            "TargetCommandParameter", typeof(object), typeof(ClickToInvokeCommandMouseUpBehavior), new PropertyMetadata(default(object))
        );

        public object TargetCommandParameter
        {
            get => GetValue(TargetCommandParameterProperty);
            set => SetValue(TargetCommandParameterProperty, value);
        }
        
        public static readonly DependencyProperty ClickCountProperty = DependencyProperty.Register(
            "ClickCount", typeof(int), typeof(ClickToInvokeCommandMouseUpBehavior), new PropertyMetadata(1)
        );

        public int ClickCount
        {
            get => (int)GetValue(ClickCountProperty);
            set => SetValue(ClickCountProperty, value);
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            // The handler runs on left-button release, whatever its name says.
            AssociatedObject.MouseLeftButtonUp += AssociatedObjectOnMouseDown;
        }

        private void AssociatedObjectOnMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == ClickCount)
            {
                TargetCommand?.Execute(TargetCommandParameter);

                if (Handled)
                {
                    e.Handled = true;
                }
            }
        }
    }
}
