/*
 * Attached behavior that makes a Border blink by swapping its Background binding between the
 * BackgroundOn and BackgroundOff data-context properties every 375 ms. Changes to BlinkRate only
 * start or stop the loop: 0 and 10 stop it, and any other value starts it. The rate never changes
 * the interval. When blinking stops, the border is left bound to BackgroundOn.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace C9ButtonBoard.Wpf.VirtualButtonBoard
{
    public class BlinkBehavior : System.Windows.Interactivity.Behavior<Border>
    {
        private CancellationTokenSource _tokenSource;
        private bool _blinking;

        public static readonly DependencyProperty BlinkRateProperty = DependencyProperty.Register(
            "BlinkRate", typeof(int), typeof(BlinkBehavior), new PropertyMetadata(default(int), PropertyChangedCallback));

        public int BlinkRate
        {
            get { return (int)GetValue(BlinkRateProperty); }
            set { SetValue(BlinkRateProperty, value); }
        }

        private static void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BlinkBehavior blinkBehavior = d as BlinkBehavior;
            blinkBehavior?.InvokeBlinkRate((int) e.OldValue, (int) e.NewValue);
        }

        /// <summary>
        /// Example: 0 to 5 starts the loop, 5 to 7 while blinking does nothing, and 5 to 10 stops
        /// it. A change to 0 or 10 while not blinking falls through the switch and does nothing.
        /// </summary>
        private void InvokeBlinkRate(int oldRate, int newRate)
        {
            if (oldRate != newRate)
            {
                if (newRate == 0 || newRate == 10) 
                {
                    if (_blinking)
                    {
                        Stop();
                        return;
                    }
                } 

                switch (newRate)
                {
                    case 0:
                    case 10:
                        break;
                    default:
                        if (!_blinking)
                        {
                            Start();
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Passing 0 as the old rate lets a non-zero rate that was set before attachment start
        /// blinking now. If the loop already started, the _blinking check stops a second one.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();
            InvokeBlinkRate(0, BlinkRate);
        }

        private void Stop()
        {
            _blinking = false;
            _tokenSource?.Cancel();
        }

        /// <summary>
        /// Called without being awaited, so the loop keeps running through its awaits after the
        /// caller returns.
        /// </summary>
        private async Task Start()
        {
            _tokenSource = new CancellationTokenSource();

            // The loop keeps its own token source, so a later Start that replaces _tokenSource
            // does not affect this loop's cancellation.
            var localTokenSource = _tokenSource;

            var backgroundOn = false;
            _blinking = true;
            while (_blinking)
            {
                if (localTokenSource.IsCancellationRequested)
                {
                    break; 
                } 

                // backgroundOn starts false, so the first step binds BackgroundOff, and the
                // binding then alternates every pass.
                if (backgroundOn)
                {
                    AssociatedObject?.SetBinding(Border.BackgroundProperty, new Binding("BackgroundOn"));
                }
                else
                {
                    AssociatedObject?.SetBinding(Border.BackgroundProperty, new Binding("BackgroundOff"));
                }
                backgroundOn = !backgroundOn;

                try
                {
                    await Task.Delay(TimeSpan.FromMilliseconds(375d), localTokenSource.Token);
                }
                catch (Exception)
                {
                    break;
                }
            }

            // Runs on every exit path, so a stopped border always ends showing BackgroundOn.
            AssociatedObject?.SetBinding(Border.BackgroundProperty, new Binding("BackgroundOn"));
        }
    }
}
