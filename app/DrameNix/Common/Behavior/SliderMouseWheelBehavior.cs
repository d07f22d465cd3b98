/*
 * Turns mouse wheel turns and background drags over other elements into changes of an integer
 * Value kept between 0 and the slider's Maximum. Value binds two-way by default, so each step
 * reaches the source. ForceElement gets wheel, button and throttled move handlers.
 * SecondaryForceElement gets only the wheel handler. Handlers are moved whenever either element
 * property changes. A drag starts on mouse down, converts each throttled pointer move into whole
 * ticks snapped to TickFrequency, and ends on mouse up.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;


namespace DrameNix.Common.Behavior
{
    [ExcludeFromCodeCoverage]
    public class SliderMouseWheelBehavior : Behavior<Slider>
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(nameof(Value), typeof(int), typeof(SliderMouseWheelBehavior), new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty ForceElementProperty =
            DependencyProperty.Register(nameof(ForceElement), typeof(FrameworkElement), typeof(SliderMouseWheelBehavior), new PropertyMetadata(null, ForceElementChanged));

        public static readonly DependencyProperty SecondaryForceElementProperty =
            DependencyProperty.Register(nameof(SecondaryForceElement), typeof(FrameworkElement), typeof(SliderMouseWheelBehavior), new PropertyMetadata(null, SecondaryForceElementChanged));
        
        public static readonly DependencyProperty PreciseScrollProperty =
            DependencyProperty.Register(nameof(PreciseScroll), typeof(bool), typeof(SliderMouseWheelBehavior), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Set by mouse down and cleared by mouse up. The move handler does nothing while it is
        /// false.
        /// </summary>
        private bool _isDragging = false;
        /// <summary>
        /// Measured relative to ForceElement. It is the baseline for the next drag delta.
        /// </summary>
        private Point _lastMousePosition;
        /// <summary>
        /// Throttled MouseMove stream of the current ForceElement. It is disposed when ForceElement
        /// is replaced, so no moves from the old element arrive.
        /// </summary>
        private IDisposable _subscription;

        /// <summary>
        /// A plain property, not bindable. It gates both starting a drag and acting on moves.
        /// </summary>
        public bool AllowBackgroundDragging { get; set; }

        private static void ForceElementChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as SliderMouseWheelBehavior)?.ForceElementChanged(args.OldValue as FrameworkElement, args.NewValue as FrameworkElement);
        }

        private void ForceElementChanged(FrameworkElement oldElement, FrameworkElement newElement)
        {
            if (oldElement != null)
            {
                oldElement.MouseWheel -= AssociatedObjectOnPreviewMouseWheel;
                oldElement.MouseDown -= OnPreviewMouseDown;
                oldElement.MouseUp -= OnPreviewMouseUp;
                _subscription?.Dispose();
                _subscription = null;
            }

            if (newElement != null)
            {
                newElement.MouseWheel += AssociatedObjectOnPreviewMouseWheel;
                newElement.MouseDown += OnPreviewMouseDown;
                newElement.MouseUp += OnPreviewMouseUp;
                // Throttle passes a move on only after 5 ms with no further move, so a fast drag
                // yields its last position. The timer fires off the UI thread, so the handler is
                // marshalled back through the dispatcher.
                _subscription = Observable
                                .FromEventPattern<MouseEventArgs>(newElement, nameof(FrameworkElement.MouseMove))
                                .Throttle(TimeSpan.FromMilliseconds(5.0))
                                .Subscribe(e =>
                                {
                                    Dispatcher.BeginInvoke(new Action(() =>
                                    {
                                        OnPreviewMouseMove(newElement, e.EventArgs);
                                    }));
                                });
            }
        }

        private void OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!AllowBackgroundDragging)
                return;

            // A hidden or disabled slider never starts a drag.
            if (!(sender is FrameworkElement) || !(AssociatedObject.Visibility == Visibility.Visible && AssociatedObject.IsEnabled))
                return;
            
            _isDragging = true;
            _lastMousePosition = e.GetPosition(ForceElement);
        }

        private void OnPreviewMouseMove(object sender, MouseEventArgs e)
        {
            // The left button must still be held. After a release outside the element, moves are
            // ignored until the button is pressed again.
            if (_isDragging && e.LeftButton == MouseButtonState.Pressed && AllowBackgroundDragging)
            {
                var currentPosition = e.GetPosition(ForceElement);

                var mouseDragConverted = 0.0;
                
                if (AssociatedObject.Orientation == Orientation.Horizontal)
                {
                    mouseDragConverted = currentPosition.X - _lastMousePosition.X;
                }
                else
                {
                    // Screen Y grows downward, so the sign is flipped: dragging up raises the
                    // value.
                    mouseDragConverted = currentPosition.Y - _lastMousePosition.Y;
                    mouseDragConverted *= -1.0;
                }
                
                double totalMovement = 0.0;
                
                if (AssociatedObject.Orientation == Orientation.Horizontal)
                {
                    var height = AssociatedObject.ActualWidth;
                    if (height > 0.0)
                    {
                        // For example, a width of 200 and a Maximum of 100 give 2 pixels per tick,
                        // so a 7-pixel drag gives 3.5 ticks. A zero size leaves the movement at 0.
                        var pixelsPerTick = height / AssociatedObject.Maximum;
                        totalMovement = mouseDragConverted / pixelsPerTick;
                    }
                }
                else
                {
                    var width = AssociatedObject.ActualHeight;

                    if (width > 0.0)
                    {
                        var pixelsPerTick = width / AssociatedObject.Maximum;
                        totalMovement = mouseDragConverted / pixelsPerTick;
                    }
                }
                
                // Rounding goes away from zero, so 3.5 becomes 4 and -3.5 becomes -4.
                var intValue = mouseDragConverted < 0.0 ? (int)Math.Floor(totalMovement) : (int)Math.Ceiling(totalMovement);
                // Subtracting the remainder snaps toward zero to a multiple of TickFrequency. With
                // a TickFrequency of 3, 4 becomes 3, and -4 (remainder -1) becomes -3.
                Math.DivRem(intValue, (int)AssociatedObject.TickFrequency, out var remainder);

                if (remainder != 0)
                {
                    intValue -= remainder;
                }

                if (intValue != 0)
                {
                    var newValue = Value + intValue;

                    // Out-of-range results are clamped to 0 or Maximum rather than rejected.
                    if (newValue < 0 || newValue > (int)AssociatedObject.Maximum)
                    {
                        Value = newValue < 0 ? 0 : (int)AssociatedObject.Maximum;
                    }
                    else
                    {
                        Value = newValue;
                    }
                }

                // The baseline moves on every processed event, even when no whole tick was
                // reached, so each step is measured only from the previous throttled position.
                _lastMousePosition = currentPosition;
            }
        }

        private void OnPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            _isDragging = false;
        }

        public FrameworkElement ForceElement
        {
            get => (FrameworkElement)GetValue(ForceElementProperty);
            set => SetValue(ForceElementProperty, value);
        }

        private static void SecondaryForceElementChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as SliderMouseWheelBehavior)?.SecondaryForceElementChanged(args.OldValue as FrameworkElement, args.NewValue as FrameworkElement);
        }

        private void SecondaryForceElementChanged(FrameworkElement oldElement, FrameworkElement newElement)
        {
            // The secondary element only forwards wheel input. It has no drag support.
            if (oldElement != null)
            {
                oldElement.MouseWheel -= AssociatedObjectOnPreviewMouseWheel;
            }

            if (newElement != null)
            {
                newElement.MouseWheel += AssociatedObjectOnPreviewMouseWheel;
            }
        }

        public FrameworkElement SecondaryForceElement
        {
            get => (FrameworkElement)GetValue(SecondaryForceElementProperty);
            set => SetValue(SecondaryForceElementProperty, value);
        }

        public int Value
        {
            get => (int)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        /// <summary>
        /// Enables finer mouse wheel resolution
        /// </summary>
        public bool PreciseScroll
        {
            get => (bool)GetValue(PreciseScrollProperty);
            set => SetValue(PreciseScrollProperty, value);
        }
        
        private void AssociatedObjectOnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (AssociatedObject.Visibility == Visibility.Visible)
            {
                // A standard notch with a Delta of 120 uses integer division to give 120 / 28 = 4
                // steps. PreciseScroll instead moves exactly one step in the wheel's direction.
                var newValue = Value + (PreciseScroll ? Math.Sign(e.Delta) : Convert.ToInt32(e.Delta / 28));

                if (newValue < 0 || newValue > (int)AssociatedObject.Maximum)
                {
                    Value = newValue < 0 ? 0 : (int)AssociatedObject.Maximum;
                }
                else
                {
                    Value = newValue;
                }

                // Marking the event handled stops it from also scrolling an enclosing scroll
                // viewer. Wheel input on a hidden slider is left unhandled.
                e.Handled = true;
            }
        }
    }
}
