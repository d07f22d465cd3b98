/*
 * Makes a WPF Ellipse blink between two fills while a banner packet asks for a duty cycle other
 * than 100. Each change of Data goes through the dependency-property callback, which passes the
 * old and new values as BannerUsbPacket to InvokeBlinkRate. That method decides whether to start,
 * restart or stop. Start runs a fire-and-forget loop that rebinds Fill through
 * FieldToBrushConverter and waits out one half of the blink period at a time. Stop, or any later
 * Start, cancels that loop through the shared _tokenSource, and a loop that ends rebinds Fill to
 * the background color.
 */
using DrameNix.Common.DialPadState.CloudHub.Packet;
using QuabeVia.Components.ButtonBoard.CloudHub.VirtualCloubHubConverters;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Interactivity;
using System.Windows.Shapes;

namespace QuabeVia.Components.ButtonBoard.CloudHub
{
    public class VirtualCloudHubBannerBlinkBehavior : Behavior<Ellipse>
    {
        /// <summary>
        /// Source of the blink loop that is running, or null when none runs; Start replaces it, and
        /// Stop cancels, disposes and clears it.
        /// </summary>
        private CancellationTokenSource _tokenSource;

        private IValueConverter _converter = new FieldToBrushConverter();

        /// <summary>
        /// Only changes of Data drive blinking; a value that is not a BannerUsbPacket reaches
        /// InvokeBlinkRate as null and counts as no packet.
        /// </summary>
        public static readonly DependencyProperty DataProperty = DependencyProperty.Register(nameof(Data), typeof(object), typeof(VirtualCloudHubBannerBlinkBehavior), new PropertyMetadata(null, PropertyChangedCallback));

        public object Data
        {
            get { return (object)GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }

        private static void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VirtualCloudHubBannerBlinkBehavior behavior = d as VirtualCloudHubBannerBlinkBehavior;
            behavior?.InvokeBlinkRate(e.OldValue as BannerUsbPacket?, e.NewValue as BannerUsbPacket?);
        }

        /// <summary>
        /// A duty cycle of 100 means steady, so only other values start a loop. A change from null
        /// to null does nothing, and a new packet with the same cycle and rate leaves a running
        /// loop untouched.
        /// </summary>
        private void InvokeBlinkRate(BannerUsbPacket? oldValue, BannerUsbPacket? newValue)
        {
            if (oldValue is null && newValue is not null)
            {
                if (newValue.Value.BlinkIconDutyCycle != 100)
                {
                    _ = Start(newValue.Value.BlinkIconDutyCycle, newValue.Value.BlinkIconRateHz);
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
                if (oldValue.Value.BlinkIconDutyCycle == 100 && newValue.Value.BlinkIconDutyCycle != 100)
                {
                    _ = Start(newValue.Value.BlinkIconDutyCycle, newValue.Value.BlinkIconRateHz);
                }
                else if (oldValue.Value.BlinkIconDutyCycle != 100 && newValue.Value.BlinkIconDutyCycle == 100)
                {
                    Stop();
                }
                else if (oldValue.Value.BlinkIconDutyCycle != newValue.Value.BlinkIconDutyCycle ||
                    oldValue.Value.BlinkIconRateHz != newValue.Value.BlinkIconRateHz)
                {
                    _ = Start(newValue.Value.BlinkIconDutyCycle, newValue.Value.BlinkIconRateHz);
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
            // The loop watches this captured source rather than the field, so when a later Start
            // installs a new source this older loop still sees its own cancellation and ends.
            CancellationTokenSource localTokenSource = _tokenSource;

            bool backgroundOn = false;
            while (!localTokenSource.IsCancellationRequested)
            {
                if (backgroundOn)
                {
                    AssociatedObject?.SetBinding(Shape.FillProperty, new Binding() { Path = new PropertyPath("Banner"), Converter = _converter, ConverterParameter = "BackgroundColor" });
                }
                else
                {
                    AssociatedObject?.SetBinding(Shape.FillProperty, new Binding() { Path = new PropertyPath("Banner"), Converter = _converter, ConverterParameter = "BlinkIconBackgroundColor" });
                }

                // One period in whole milliseconds, split by the cycle percentage: rate 2 with
                // cycle 25 gives time 500, on 125, off 375, and rate 3 with cycle 50 gives 333,
                // 166 and 167 after integer division.
                int time = 1000 / rate;
                int on = time * cycle / 100;
                int off = time - on;

                try
                {
                    // The blink color, set first, is held for off milliseconds and the background
                    // color for on milliseconds; cancelling the token makes Task.Delay throw, and
                    // the catch then leaves the loop.
                    await Task.Delay(TimeSpan.FromMilliseconds(backgroundOn ? on : off), localTokenSource.Token);
                }
                catch (Exception)
                {
                    // Task cancelled
                    break;
                }

                backgroundOn = !backgroundOn;
            }

            // This binding uses the same "Banner" path as the bindings inside the loop.
            AssociatedObject?.SetBinding(Shape.FillProperty, new Binding() { Path = new PropertyPath("Banner"), Converter = _converter, ConverterParameter = "BackgroundColor" });
        }
    }
}
