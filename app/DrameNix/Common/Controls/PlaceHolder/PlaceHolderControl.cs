/*
 * Draws a column of rounded placeholder rectangles that fills the canvas height, and rebuilds them
 * from scratch on every size change. Each slot is one ButtonHeight plus the top margin, and each
 * rectangle is inset 12 units from both sides and painted with the theme background brush.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using C9Theme;

namespace DrameNix.Common.Controls.PlaceHolder
{
    public class PlaceHolderControl : Canvas
    {
        public static readonly DependencyProperty ButtonHeightProperty =
        DependencyProperty.Register(nameof(ButtonHeight), typeof(double), typeof(PlaceHolderControl), new PropertyMetadata(0D));

        public static readonly DependencyProperty ButtonMarginProperty =
        DependencyProperty.Register(nameof(ButtonMargin), typeof(Thickness), typeof(PlaceHolderControl), new PropertyMetadata(new Thickness()));

        public double ButtonHeight
        {
            get => (double)GetValue(ButtonHeightProperty);

            set => SetValue(ButtonHeightProperty, value);
        }

        public Thickness ButtonMargin
        {
            get => (Thickness)GetValue(ButtonMarginProperty);

            set => SetValue(ButtonMarginProperty, value);
        }

        public PlaceHolderControl()
        {
            SizeChanged += OnSizeChanged;
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // This is the number of slots that fit, with the height truncated to whole units
            // first; e.g. height 100, ButtonHeight 20 and top margin 5 give 100 / 25 = 4, and a
            // fractional result like 4.4 still loops five times.
            double n = (int)ActualHeight / (ButtonHeight + ButtonMargin.Top);

            Children.Clear();

            // A zero slot makes n infinite or NaN, so this return keeps the loop from running
            // without end; the children were already cleared above.
            if (ButtonHeight + ButtonMargin.Top <= 0)
            {
                return;
            }

            SolidColorBrush brush = (SolidColorBrush)Application.Current.Resources[MetroPalette.BackgroundBrush];

            for (int i = 0; i < n; i++)
            {
                Rectangle rectangle = new Rectangle
                {
                    Height = ButtonHeight,
                    Width = ActualWidth - 24,
                    Fill = brush,
                    RadiusX = 2,
                    RadiusY = 2
                };
                SetLeft(rectangle, 12);
                // Each rectangle sits one margin below the previous one; with the numbers above,
                // the tops are 5, 30, 55 and 80.
                SetTop(rectangle, i * ButtonHeight + (i + 1) * (ButtonMargin.Top));

                Children.Add(rectangle);
            }
        }

    }
}
