/*
 * Executes a command with the old and new values whenever the bound Boost value changes between
 * two non-null integers. A change from or to null, such as the first binding, runs nothing.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interactivity;
using DrameNix.Common.Models;

namespace DrameNix.Common.Behavior
{
    public class OnBoostChangedToInvokeCommandBehavior : Behavior<System.Windows.Controls.Slider>
    {
        public static readonly DependencyProperty BoostChangedCommandProperty = DependencyProperty.Register(nameof(BoostChangedCommand), typeof(ICommand),
            typeof(OnBoostChangedToInvokeCommandBehavior),
            new PropertyMetadata(default(ICommand)));

        /// <summary>
        /// Boost is typed object so it can be bound before it holds a number; its change callback
        /// does the work.
        /// </summary>
        public static readonly DependencyProperty BoostProperty = DependencyProperty.Register(nameof(Boost), typeof(object), typeof(OnBoostChangedToInvokeCommandBehavior),
            new PropertyMetadata(default(object), PropertyChangedCallback));

        public ICommand BoostChangedCommand
        {
            get => (ICommand)GetValue(BoostChangedCommandProperty);
            set => SetValue(BoostChangedCommandProperty, value);
        }

        public object Boost
        {
            get => GetValue(BoostProperty);
            set => SetValue(BoostProperty, value);
        }

        private static void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((OnBoostChangedToInvokeCommandBehavior)d).UpdateValue(e.OldValue, e.NewValue);
        }

        /// <summary>
        /// Both values must unbox as int. Example: a change from 3 to 5 executes
        /// BoostChangedCommand with OldValue 3 and NewValue 5; a null command is skipped.
        /// </summary>
        private void UpdateValue(object oldValue, object newValue)
        {
            if (oldValue == null || newValue == null)
            {
                return;
            }

            if ((int)oldValue != (int)newValue)
            {
                BoostChangedCommand?.Execute(new DependencyPropertyChangedValues() {OldValue = (int)oldValue, NewValue = (int)newValue});
            }
        }
    }
}
