/*
 * Makes a WPF Border blink by swapping its Background binding while a button packet asks for a
 * duty cycle other than 100. A change of Data reaches InvokeBlinkRate as a pair of nullable
 * ButtonUsbPacket values, and that method picks start, restart or stop. Start runs a
 * fire-and-forget loop that alternates two FieldToBrushConverter bindings, each held for its share
 * of one blink period. Stop, or a newer Start, cancels the loop through _tokenSource, after which
 * Background is bound to the background color.
 */
using DrameNix.Common.DialPadState.CloudHub.Packet;
using QuabeVia.Components.ButtonBoard.CloudHub.VirtualCloubHubConverters;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Interactivity;

namespace QuabeVia.Components.ButtonBoard.CloudHub
{
    public class VirtualCloudHubBlinkBehavior : Behavior<Border>
    {
        /// <summary>
        /// Cancellation source of the current loop; null after Stop and before the first Start.
        /// </summary>
        private CancellationTokenSource _tokenSource;

        private IValueConverter _converter = new FieldToBrushConverter();

        /// <summary>
        /// A Data value of any type other than ButtonUsbPacket is treated as null by the callback.
        /// </summary>
        public static readonly DependencyProperty DataProperty = DependencyProperty.Register(nameof(Data), typeof(object), typeof(VirtualCloudHubBlinkBehavior), new PropertyMetadata(null, PropertyChangedCallback));

        public object Data
        {
            get { return (object)GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }

        private static void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VirtualCloudHubBlinkBehavior behavior = d as VirtualCloudHubBlinkBehavior;
            behavior?.InvokeBlinkRate(e.OldValue as ButtonUsbPacket?, e.NewValue as ButtonUsbPacket?);
        }

        /// <summary>
        /// Duty cycle 100 is steady, so it stops blinking, and any other value starts it. A packet
        /// that keeps both cycle and rate leaves the running loop alone, so an unchanged packet
        /// does not reset the phase.
        /// </summary>
        private void InvokeBlinkRate(ButtonUsbPacket? oldValue, ButtonUsbPacket? newValue)
        {
            if (oldValue is null && newValue is not null)
            {
                if (newValue.Value.BlinkDutyCycle != 100)
                {
                    _ = Start(newValue.Value.BlinkDutyCycle, newValue.Value.BlinkRateHz);
                }
                else
                {
                    Stop();
                }
            }
            else if (oldValue is not null && newValue is null)
            {
                Stop();
            }
            else if (oldValue is not null && newValue is not null)
            {
                if (oldValue.Value.BlinkDutyCycle == 100 && newValue.Value.BlinkDutyCycle != 100)
                {
                    _ = Start(newValue.Value.BlinkDutyCycle, newValue.Value.BlinkRateHz);
                }
                else if (oldValue.Value.BlinkDutyCycle != 100 && newValue.Value.BlinkDutyCycle == 100)
                {
                    Stop();
                }
                else if (oldValue.Value.BlinkDutyCycle != newValue.Value.BlinkDutyCycle ||
                    oldValue.Value.BlinkRateHz != newValue.Value.BlinkRateHz)
                {
                    _ = Start(newValue.Value.BlinkDutyCycle, newValue.Value.BlinkRateHz);
                }
            }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
        }

        private void Stop()
        {
            // Stop Blink
            _tokenSource?.Cancel();
            _tokenSource?.Dispose();
            _tokenSource = null;
        }

        private async Task Start(byte cycle, byte rate)
        {
            // Replace any in process tokens/tasks
            _tokenSource?.Cancel();
            _tokenSource?.Dispose();
            _tokenSource = new CancellationTokenSource();
            // Captured so that this loop ends on its own source's cancellation even after a newer
            // Start has put a different source in the field.
            CancellationTokenSource localTokenSource = _tokenSource;

            bool backgroundOn = false;
            while (!localTokenSource.IsCancellationRequested)
            {
                if (backgroundOn)
                {
                    // No Path is set, so the converter receives the Border's DataContext itself,
                    // with the parameter string choosing the color.
                    AssociatedObject?.SetBinding(Border.BackgroundProperty, new Binding() { Converter = _converter, ConverterParameter = "BackgroundColor" });
                }
                else
                {
                    AssociatedObject?.SetBinding(Border.BackgroundProperty, new Binding() { Converter = _converter, ConverterParameter = "BlinkBackgroundColor" });
                }

                // Integer period math: rate 4 with cycle 30 gives time 250, on 75 and off 175.
                int time = 1000 / rate;
                int on = time * cycle / 100;
                int off = time - on;

                try
                {
                    // The blink color is held for off and the background color for on;
                    // cancellation throws out of Task.Delay and breaks the loop.
                    await Task.Delay(TimeSpan.FromMilliseconds(backgroundOn ? on : off), localTokenSource.Token);
                }
                catch (Exception)
                {
                    // Task cancelled
                    break;
                }

                backgroundOn = !backgroundOn;
            }

            // Runs whenever the loop ends, by cancellation or otherwise, and leaves the Border on
            // its normal background.
            AssociatedObject?.SetBinding(Border.BackgroundProperty, new Binding() { Converter = _converter, ConverterParameter = "BackgroundColor" });
        }
    }
}
