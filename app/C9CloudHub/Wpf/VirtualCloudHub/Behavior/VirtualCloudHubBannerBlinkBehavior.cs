/*
 * Blinks the Fill of an Ellipse according to the blink fields of a BannerUsbPacket supplied
 * through Data. Each change of Data is compared with the previous value to decide whether to
 * start, restart or stop a blink loop. The loop is an async method that resumes on the calling
 * context after each await. It rebinds Fill to the Banner property through FieldToBrushConverter,
 * alternating the converter parameter between the blink-icon color and the plain background color.
 * One CancellationTokenSource field links the loop to Stop and to any later Start, which cancels
 * the running loop before beginning another.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Interactivity;
using C9CloudHub.Contracts.Packets;
using C9CloudHub.Wpf.VirtualCloudHub.Converters;

namespace C9CloudHub.Wpf.VirtualCloudHub.Behavior
{
    public class VirtualCloudHubBannerBlinkBehavior : Behavior<System.Windows.Shapes.Ellipse>
    {
        /// <summary>
        /// Data is typed object, so a value that is not a BannerUsbPacket reaches InvokeBlinkRate
        /// as null and is treated like an absent packet.
        /// </summary>
        public static readonly DependencyProperty DataProperty =
            DependencyProperty.Register("Data", typeof(object), typeof(VirtualCloudHubBannerBlinkBehavior), new PropertyMetadata(null, PropertyChangedCallback));

        private IValueConverter _converter = new FieldToBrushConverter();

        /// <summary>
        /// Belongs to the most recently started loop. It is null when no loop has been started or
        /// after Stop.
        /// </summary>
        private CancellationTokenSource _tokenSource;

        public object Data
        {
            get => GetValue(DataProperty);
            set => SetValue(DataProperty, value);
        }

        private static void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is VirtualCloudHubBannerBlinkBehavior behavior)) return;

            behavior.InvokeBlinkRate(e.OldValue as BannerUsbPacket?, e.NewValue as BannerUsbPacket?);
        }

        private void InvokeBlinkRate(BannerUsbPacket? oldValue, BannerUsbPacket? newValue)
        {
            // Null to packet starts unless the duty cycle is 100, and packet to null stops. Packet
            // to packet restarts only on a steady-to-blinking change or when the duty or rate
            // differs. Two nulls match no branch and change nothing.
            if (!oldValue.HasValue && newValue.HasValue)
            {
                if (newValue.Value.BlinkIconDutyCycle != 100) // 100 == Steady
                    Start(newValue.Value.BlinkIconDutyCycle, newValue.Value.BlinkIconRateHz);
                else
                    Stop();
            }
            else if (oldValue.HasValue && !newValue.HasValue)
            {
                Stop();
            }
            else if (oldValue.HasValue)
            {
                // Both values are present here. Example: old 50/2 Hz to new 50/4 Hz restarts the
                // loop, while 50/2 Hz to 50/2 Hz leaves the running loop alone.
                if (oldValue.Value.BlinkIconDutyCycle == 100 && newValue.Value.BlinkIconDutyCycle != 100) // 100 == steady
                    Start(newValue.Value.BlinkIconDutyCycle, newValue.Value.BlinkIconRateHz);
                else if (oldValue.Value.BlinkIconDutyCycle != 100 && newValue.Value.BlinkIconDutyCycle == 100) // 100 == steady
                    Stop();
                else if (oldValue.Value.BlinkIconDutyCycle != newValue.Value.BlinkIconDutyCycle
                         || oldValue.Value.BlinkIconRateHz != newValue.Value.BlinkIconRateHz)
                    Start(newValue.Value.BlinkIconDutyCycle, newValue.Value.BlinkIconRateHz);
            }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
        }

        private void Stop()
        {
            // Cancelling makes the pending Task.Delay in the loop throw, so the loop breaks and
            // restores the plain background binding.
            _tokenSource?.Cancel();
            _tokenSource?.Dispose();
            _tokenSource = null;
        }

        private async Task Start(byte cycle, byte rate)
        {
            // The previous loop is cancelled before the field is replaced. The loop keeps its own
            // source in localTokenSource, so it watches only its own token and not one created by
            // a later Start.
            _tokenSource?.Cancel();
            _tokenSource?.Dispose();
            _tokenSource = new CancellationTokenSource();
            var localTokenSource = _tokenSource;

            // The first phase shown is the blink color.
            var backgroundOn = false;

            while (!localTokenSource.IsCancellationRequested)
            {
                if (backgroundOn)
                    AssociatedObject?.SetBinding(System.Windows.Shapes.Ellipse.FillProperty, new Binding
                    {
                        Path = new PropertyPath("Banner"),
                        Converter = _converter,
                        ConverterParameter = "BackgroundColor"
                    });
                else
                    AssociatedObject?.SetBinding(System.Windows.Shapes.Ellipse.FillProperty, new Binding
                    {
                        Path = new PropertyPath("Banner"),
                        Converter = _converter,
                        ConverterParameter = "BlinkIconBackgroundColor"
                    });

                // Integer milliseconds: rate 2 gives period 500, and duty 30 gives backgroundTime
                // 150 and blinkTime 350. The background phase lasts duty percent of each period.
                var period = 1000 / rate;
                var backgroundTime = period * cycle / 100;
                var blinkTime = period - backgroundTime;

                try
                {
                    // Waits for the phase that was just bound: background time after the
                    // background binding, blink time after the blink binding.
                    await Task.Delay(TimeSpan.FromMilliseconds(backgroundOn ? backgroundTime : blinkTime),
                        localTokenSource.Token);
                }
                catch (Exception)
                {
                    // Cancellation surfaces as an exception from Task.Delay, and any exception
                    // here ends the loop.
                    break;
                }

                backgroundOn = backgroundOn == false;
            }

            // This final binding uses the same "Banner" path as the loop's bindings.
            AssociatedObject?.SetBinding(System.Windows.Shapes.Ellipse.FillProperty, new Binding
            {
                Path = new PropertyPath("Banner"),
                Converter = _converter,
                ConverterParameter = "BackgroundColor"
            });
        }
    }
}
