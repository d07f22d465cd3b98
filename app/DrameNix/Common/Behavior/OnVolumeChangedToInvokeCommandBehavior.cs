/*
 * A slider behavior whose bindable Volume property is watched for changes. When it moves from one
 * non-null integer to a different one, the behavior executes TargetCommand with a null parameter.
 * The change callback forwards the old and new values to an instance method that applies this
 * filter.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;


namespace DrameNix.Common.Behavior
{
    public class OnVolumeChangedToInvokeCommandBehavior : Behavior<Slider>
    {
        public static readonly DependencyProperty TargetCommandProperty =
            DependencyProperty.Register(nameof(TargetCommand), typeof(ICommand), typeof(OnVolumeChangedToInvokeCommandBehavior), new PropertyMetadata(null));

        public static readonly DependencyProperty VolumeProperty =
            DependencyProperty.Register(nameof(Volume), typeof(object), typeof(OnVolumeChangedToInvokeCommandBehavior), new PropertyMetadata(null, PropertyChangedCallback));

        public ICommand TargetCommand
        {
            get => (ICommand)GetValue(TargetCommandProperty);
            set => SetValue(TargetCommandProperty, value);
        }

        public object Volume
        {
            get => GetValue(VolumeProperty);
            set => SetValue(VolumeProperty, value);
        }

        private static void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((OnVolumeChangedToInvokeCommandBehavior) d).UpdateValue(e.OldValue, e.NewValue);
        }

        private void UpdateValue(object oldValue, object newValue)
        {
            // The first assignment from the null default, and any unset value, is ignored, so
            // binding the initial volume does not fire the command.
            if (oldValue == DependencyProperty.UnsetValue || newValue == DependencyProperty.UnsetValue || oldValue == null || newValue == null)
                return;

            // The command runs without a CanExecute check and with no parameter, so the command
            // has to read the new volume from its own state.
            if ((int)oldValue != (int)newValue)
                TargetCommand?.Execute(null);
        }
    }
}
