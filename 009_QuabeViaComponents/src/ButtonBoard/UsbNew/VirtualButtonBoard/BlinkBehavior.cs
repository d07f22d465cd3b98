/*
 * Makes a WPF Border blink by alternately binding its Background to the "BackgroundOff" and
 * "BackgroundOn" paths of its data context every 375 ms. Any change of the BlinkRate dependency
 * property goes through InvokeBlinkRate, which starts the loop for a non-zero rate other than 10
 * and stops it for 0 or 10. Start and Stop share the _blinking flag and the cancellation token
 * source. When the loop ends, the border is left bound to "BackgroundOn".
 */
using QuabeVia.Properties;
using MahApps.Metro.Controls;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Interactivity;

namespace QuabeVia.Components.ButtonBoard.UsbNew.VirtualButtonBoard
{
    public class BlinkBehavior : Behavior<Border>
    {
        private CancellationTokenSource _tokenSource;
        private bool _blinking;
        public static readonly DependencyProperty BlinkRateProperty =
            DependencyProperty.Register("BlinkRate", typeof(int), typeof(BlinkBehavior), new PropertyMetadata(0, PropertyChangedCallback));
        
        public int BlinkRate
        {
            get => (int)GetValue(BlinkRateProperty);
            set => SetValue(BlinkRateProperty, value);
        }

        private static void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as BlinkBehavior)?.InvokeBlinkRate((int)e.OldValue, (int)e.NewValue);
        }

        private void InvokeBlinkRate(int oldRate, int newRate)
        {
            if (oldRate != newRate)
            {
                // Rates 0 and 10 both mean a steady background, so a running loop is stopped.
                if (newRate == 0 || newRate == 10)
                {
                    if (_blinking == true)
                        Stop();
                }

                switch (newRate)
                {
                    case 0:
                    case 10:
                        break;
                    default:
                        // The rate value does not set the interval: going from 3 to 5 leaves the
                        // running loop as it is, still toggling every 375 ms.
                        if (_blinking == false)
                            Start();
                        break;

                }
            }
            
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            // Treats the current value as a change from 0, so a non-zero rate already set on the
            // behavior starts blinking once it is attached.
            InvokeBlinkRate(0, BlinkRate);
        }

        private void Stop()
        {
            _blinking = false;
            _tokenSource?.Cancel();
        }

        private async Task Start()
        {
            _tokenSource = new CancellationTokenSource();
            // The loop keeps its own source, so if Stop is followed by a new Start, this loop
            // still sees its own cancelled token and exits.
            var localTokenSource = _tokenSource;
            bool backgroundOn = false;
            _blinking = true;
            while (_blinking)
            {
                if (localTokenSource.IsCancellationRequested == true)
                    break;

                if (backgroundOn == true)
                {
                    this.AssociatedObject?.SetBinding(Border.BackgroundProperty, new Binding("BackgroundOn"));
                }
                else
                {
                    this.AssociatedObject?.SetBinding(Border.BackgroundProperty, new Binding("BackgroundOff"));
                }
                backgroundOn = !backgroundOn;

                try
                {
                    // Cancelling the token ends the wait at once with an exception, which is
                    // caught here to leave the loop.
                    await Task.Delay(TimeSpan.FromMilliseconds(375), localTokenSource.Token);
                }
                catch (Exception)
                {
                    break;
                }
               
            }

            // Restores the steady "on" background whichever way the loop ended.
            this.AssociatedObject?.SetBinding(Border.BackgroundProperty, new Binding("BackgroundOn"));
        }
    }
}
