/*
 * Executes a command with the new noise reduction level and the target of the selected audio
 * device whenever the bound NoiseReduction value changes between two non-null values. Nothing runs
 * while Device is null, so the device binding must be in place when the level changes.
 */
using MineTra.Contracts;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace DrameNix.Common.Behavior
{
    public class OnNoiseReductionChangedToInvokeCommandBehavior : Behavior<System.Windows.Controls.ComboBox>
    {
        public static readonly DependencyProperty NoiseReductionChangedCommandProperty = DependencyProperty.Register(nameof(NoiseReductionChangedCommand), typeof(ICommand), typeof(OnNoiseReductionChangedToInvokeCommandBehavior), new PropertyMetadata(default(ICommand)));
        public static readonly DependencyProperty NoiseReductionProperty = DependencyProperty.Register(nameof(NoiseReduction), typeof(object), typeof(OnNoiseReductionChangedToInvokeCommandBehavior), new PropertyMetadata(default(object), PropertyChangedCallback));
        /// <summary>
        /// Device has no change callback; it is only read when NoiseReduction changes.
        /// </summary>
        public static readonly DependencyProperty DeviceDependencyProperty = DependencyProperty.Register(nameof(Device), typeof(object), typeof(OnNoiseReductionChangedToInvokeCommandBehavior), new PropertyMetadata(default(object)));

        public ICommand NoiseReductionChangedCommand
        {
            get => (ICommand)GetValue(NoiseReductionChangedCommandProperty);
            set => SetValue(NoiseReductionChangedCommandProperty, value);
        }

        public object NoiseReduction
        {
            get => GetValue(NoiseReductionProperty);
            set => SetValue(NoiseReductionProperty, value);
        }

        public object Device
        {
            get => GetValue(DeviceDependencyProperty);
            set => SetValue(DeviceDependencyProperty, value);
        }

        private static void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((OnNoiseReductionChangedToInvokeCommandBehavior)d).UpdateValue(e.OldValue, e.NewValue);
        }

        /// <summary>
        /// Old and new values must unbox as int for the comparison. The command's level is read
        /// from NoiseReduction, which already holds the new value. Device must be an IAudioItem,
        /// whose DeviceDestination becomes the target.
        /// </summary>
        private void UpdateValue(object oldValue, object newValue)
        {
            if (oldValue == null || newValue == null || Device == null)
            {
                return;
            }

            if ((int)oldValue != (int)newValue)
            {
                NoiseReductionChangedCommand?.Execute(
                    new NoiseReductionChangedValues() { NoiseReductionLevel = (NoiseReductionLevel)NoiseReduction, 
                        AudioDevice = ((Components.Audio.IAudioItem)Device).DeviceDestination });
            }
        }
    }

    /// <summary>
    /// Command parameter pairing the device target with the chosen level; a new one is built for
    /// each execution.
    /// </summary>
    public class NoiseReductionChangedValues 
    {
        public AudioDeviceTarget AudioDevice { get; set; }
        public NoiseReductionLevel NoiseReductionLevel { get; set; }
    }
}
