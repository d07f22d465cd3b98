/*
 * Blinks the Background of a Border from the BlinkDutyCycle and BlinkRateHz fields of a
 * ButtonUsbPacket supplied through Data. Each Data change is compared with the previous value to
 * start, restart or stop an async loop. The loop alternates the Background binding between the
 * blink color and the plain background color through FieldToBrushConverter, waiting for each phase
 * with Task.Delay. The shared CancellationTokenSource field lets Stop, or a newer Start, end the
 * running loop, which then restores the plain background.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Interactivity;
using C9CloudHub.Contracts.Packets;
using C9CloudHub.Wpf.VirtualCloudHub.Converters;

namespace C9CloudHub.Wpf.VirtualCloudHub.Behavior
{
    public class VirtualCloudHubBlinkBehavior : Behavior<Border>
    {
        /// <summary>
        /// Data is typed object, so a value that is not a ButtonUsbPacket arrives as null and
        /// counts as no packet.
        /// </summary>
        public static readonly DependencyProperty DataProperty =
            DependencyProperty.Register("Data", typeof(object), typeof(VirtualCloudHubBlinkBehavior), new PropertyMetadata(null, PropertyChangedCallback));

        private IValueConverter _converter = new FieldToBrushConverter();

        /// <summary>
        /// Token source of the current loop. Null means no loop is running.
        /// </summary>
        private CancellationTokenSource _tokenSource;

        public object Data
        {
            get => GetValue(DataProperty);
            set => SetValue(DataProperty, value);
        }

        private static void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is VirtualCloudHubBlinkBehavior behavior)) return;

            behavior.InvokeBlinkRate(e.OldValue as ButtonUsbPacket?, e.NewValue as ButtonUsbPacket?);
        }

        private void InvokeBlinkRate(ButtonUsbPacket? oldValue, ButtonUsbPacket? newValue)
        {
            // A duty cycle of 100 means steady, so no loop runs. Example: null to duty 40 starts,
            // and duty 40 to duty 100 stops.
            if (!oldValue.HasValue && newValue.HasValue)
            {
                if (newValue.Value.BlinkDutyCycle != 100) // 100 == Steady
                    Start(newValue.Value.BlinkDutyCycle, newValue.Value.BlinkRateHz);
                else
                    Stop();
            }
            else if (oldValue.HasValue && !newValue.HasValue)
            {
                Stop();
            }
            else if (oldValue.HasValue)
            {
                // Both packets are present here. A change only in a field other than duty or rate
                // leaves the running loop untouched.
                if (oldValue.Value.BlinkDutyCycle == 100 && newValue.Value.BlinkDutyCycle != 100) // 100 == steady
                    Start(newValue.Value.BlinkDutyCycle, newValue.Value.BlinkRateHz);
                else if (oldValue.Value.BlinkDutyCycle != 100 && newValue.Value.BlinkDutyCycle == 100) // 100 == steady
                    Stop();
                else if (oldValue.Value.BlinkDutyCycle != newValue.Value.BlinkDutyCycle
                         || oldValue.Value.BlinkRateHz != newValue.Value.BlinkRateHz)
                    Start(newValue.Value.BlinkDutyCycle, newValue.Value.BlinkRateHz);
            }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
        }

        private void Stop()
        {
            // Cancelling wakes the loop's pending delay with an exception, and the loop then
            // rebinds the plain background.
            _tokenSource?.Cancel();
            _tokenSource?.Dispose();
            _tokenSource = null;
        }

        private async Task Start(byte cycle, byte rate)
        {
            // The old loop is cancelled first. The local copy keeps each loop checking its own
            // token after a later Start replaces the field.
            _tokenSource?.Cancel();
            _tokenSource?.Dispose();
            _tokenSource = new CancellationTokenSource();
            var localTokenSource = _tokenSource;

            var backgroundOn = false;

            while (!localTokenSource.IsCancellationRequested)
            {
                if (backgroundOn)
                    AssociatedObject?.SetBinding(Border.BackgroundProperty, new Binding
                    {
                        Converter = _converter,
                        ConverterParameter = "BackgroundColor"
                    });
                else
                    AssociatedObject?.SetBinding(Border.BackgroundProperty, new Binding
                    {
                        Converter = _converter,
                        ConverterParameter = "BlinkBackgroundColor"
                    });

                // Example: rate 4 gives period 250, and duty 20 gives backgroundTime 50 and
                // blinkTime 200. The division is integer.
                var period = 1000 / rate;
                var backgroundTime = period * cycle / 100;
                var blinkTime = period - backgroundTime;

                try
                {
                    await Task.Delay(TimeSpan.FromMilliseconds(backgroundOn ? backgroundTime : blinkTime),
                        localTokenSource.Token);
                }
                catch (Exception)
                {
                    // Any exception, including the cancellation from Task.Delay, leaves the loop
                    // so the final background binding runs.
                    break;
                }

                backgroundOn = backgroundOn == false;
            }

            AssociatedObject?.SetBinding(Border.BackgroundProperty, new Binding
            {
                Converter = _converter,
                ConverterParameter = "BackgroundColor"
            });
        }
    }
}
