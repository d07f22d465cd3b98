/*
 * Makes one LED shape, a WPF Path, blink by setting its Fill directly from LedBackgroundConverter.
 * Target names which LedDataUsbPacket inside the LedUsbPacket held in Data applies, and
 * GetReflectedField reads it. Changes of Data go to InvokeBlinkRate, which starts, restarts or
 * stops a fire-and-forget loop, or just repaints. The converter gets the LED packet plus a bool,
 * and Reset paints the true state from the current Data whenever blinking stops.
 */
using DrameNix.Common.DialPadState.CloudHub.Packet;
using QuabeVia.Components.ButtonBoard.CloudHub.VirtualCloubHubConverters;
using System;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Interactivity;
using System.Windows.Media;
using System.Windows.Shapes;

namespace QuabeVia.Components.ButtonBoard.CloudHub
{
    public class VirtualCloudHubLedBlinkBehavior : Behavior<Path>
    {
        /// <summary>
        /// Token source of the loop in progress, or null when none runs; cleared by Stop and
        /// replaced by each Start.
        /// </summary>
        private CancellationTokenSource _tokenSource;

        /// <summary>
        /// A multi-value converter, called in code with the LED packet and a bool, and with Target
        /// as the parameter.
        /// </summary>
        private IMultiValueConverter _converter = new LedBackgroundConverter();

        public static readonly DependencyProperty DataProperty = DependencyProperty.Register(nameof(Data), typeof(object), typeof(VirtualCloudHubLedBlinkBehavior), new PropertyMetadata(null, PropertyChangedCallback));

        public object Data
        {
            get { return (object)GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }

        /// <summary>
        /// Target has no change callback, so changing it does not re-evaluate blinking until Data
        /// changes.
        /// </summary>
        public static readonly DependencyProperty TargetProperty = DependencyProperty.Register(nameof(Target), typeof(string), typeof(VirtualCloudHubLedBlinkBehavior), new PropertyMetadata(null));
        
        public string Target
        {
            get { return (string)GetValue(TargetProperty); }
            set { SetValue(TargetProperty, value); }
        }

        private static void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VirtualCloudHubLedBlinkBehavior behavior = d as VirtualCloudHubLedBlinkBehavior;
            behavior?.InvokeBlinkRate(e.OldValue as LedUsbPacket?, e.NewValue as LedUsbPacket?);
        }

        /// <summary>
        /// Both values must be LedUsbPacket; anything else arrives as null. Duty cycle 100 means
        /// steady, so the loop is stopped and Fill is reset.
        /// </summary>
        private void InvokeBlinkRate(LedUsbPacket? oldValue, LedUsbPacket? newValue)
        {
            if (oldValue is null && newValue is not null)
            {
                LedDataUsbPacket newPacket = newValue.Value.GetReflectedField<LedDataUsbPacket>(Target);
                if (newPacket.DutyCycle != 100)
                {
                    _ = Start(newPacket);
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
            else if (oldValue is not null)
            {
                // Reaching this branch means both old and new are non-null, because a null new
                // value was handled by the branch above.
                LedDataUsbPacket oldPacket = oldValue.Value.GetReflectedField<LedDataUsbPacket>(Target);
                LedDataUsbPacket newPacket = newValue.Value.GetReflectedField<LedDataUsbPacket>(Target);
                if (oldPacket.DutyCycle == 100 && newPacket.DutyCycle != 100)
                {
                    _ = Start(newPacket);
                }
                else if (oldPacket.DutyCycle != 100 && newPacket.DutyCycle == 100)
                {
                    Stop();
                }
                else if (oldPacket.DutyCycle != newPacket.DutyCycle || oldPacket.BlinkRate != newPacket.BlinkRate)
                {
                    _ = Start(newPacket);
                }
                else if (this.AssociatedObject is Path associatedPath && _converter.Convert(new object[] { newPacket, true }, typeof(Brush), Target, System.Globalization.CultureInfo.InvariantCulture) is Brush brush)
                {
                    associatedPath.Fill = brush;
                }
            }
        }

        private void Stop()
        {
            // Stop Blink
            _tokenSource?.Cancel();
            _tokenSource?.Dispose();
            _tokenSource = null;
            // Reset paints the steady color from the current Data after the loop is cancelled.
            Reset();
        }

        private async Task Start(LedDataUsbPacket packet)
        {
            // Replace any in process tokens/tasks
            _tokenSource?.Cancel();
            _tokenSource?.Dispose();
            _tokenSource = new CancellationTokenSource();
            CancellationTokenSource localTokenSource = _tokenSource;

            bool backgroundOn = false;
            // Without an attached Path nothing runs, and the new token source stays in the field
            // until replaced or stopped.
            if (this.AssociatedObject is Path path)
            {
                while (!localTokenSource.IsCancellationRequested)
                {
                    // Rate 0 ends the loop before the division below, and the LED is left on its
                    // reset color.
                    if (packet.BlinkRate == 0)
                    {
                        break;
                    }

                    // The first pass asks the converter for the false state, and later passes
                    // alternate.
                    if (_converter.Convert(new object[] { packet, backgroundOn ? true : false }, typeof(Brush), Target, System.Globalization.CultureInfo.InvariantCulture) is Brush brush)
                    {
                        path.Fill = brush;
                    }

                    // Integer math, e.g. rate 2 with cycle 40 gives time 500, on 200 and off 300;
                    // the false-state brush is held for off and the true-state brush for on.
                    int time = 1000 / packet.BlinkRate;
                    int on = time * packet.DutyCycle / 100;
                    int off = time - on;

                    try
                    {
                        // Cancelling the token makes this delay throw, and the catch leaves the
                        // loop so that Reset still runs.
                        await Task.Delay(TimeSpan.FromMilliseconds(backgroundOn ? on : off), localTokenSource.Token);
                    }
                    catch (Exception)
                    {
                        // Task cancelled
                        break;
                    }

                    backgroundOn = !backgroundOn;
                }

                Reset();
            }
        }

        /// <summary>
        /// Uses the current Data, not the packet that a loop captured, so the steady color follows
        /// the newest packet.
        /// </summary>
        private void Reset()
        {
            if (this.AssociatedObject is Path path)
            {
                LedDataUsbPacket packet = Data.GetReflectedField<LedDataUsbPacket>(Target);
                if (_converter.Convert(new object[] { packet, true }, typeof(Brush), Target, System.Globalization.CultureInfo.InvariantCulture) is Brush brush)
                {
                    path.Fill = brush;
                }
            }
        }
    }
}
