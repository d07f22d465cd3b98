/*
 * A WPF control that turns a bound signed-byte array into a closed outline of points for drawing a
 * histogram. Setting Data triggers OnDataChanged, which fills Points, and both properties are
 * marked AffectsRender. A separate three-tap smoothing helper averages each inner value with its
 * neighbours.
 */
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace QuabeVia.Components.CallHistory
{
    public class HistogramPlayer : System.Windows.Controls.ContentControl
    {
        public static readonly DependencyProperty DataProperty = DependencyProperty.Register("Data", typeof(sbyte[]), typeof(HistogramPlayer), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnDataChanged));
        public static readonly DependencyProperty PointsProperty = DependencyProperty.Register("Points", typeof(PointCollection), typeof(HistogramPlayer), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public PointCollection Points
        {
            get => (PointCollection) GetValue(PointsProperty);
            set => SetValue(PointsProperty, value);
        }

        [System.ComponentModel.Bindable(true)]
        public sbyte[] Data
        {
            get => (sbyte[]) GetValue(DataProperty);
            set => SetValue(DataProperty, value);
        }

        /// <summary>
        /// WPF's y axis points downward, so each value is drawn at max minus the value: the largest
        /// sample touches the top and the polygon is closed along the baseline y = max. For
        /// [2,5,3], max is 5 and the points are (0,5),(0,3),(1,0),(2,2),(2,5). An empty array makes
        /// Max throw InvalidOperationException.
        /// </summary>
        private static void OnDataChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != null && dependencyObject is HistogramPlayer)
            {
                var values = (sbyte[]) e.NewValue;
                int max = values.Max();
                var pointCollection = new PointCollection {new Point(0, max)};
                for (var i = 0; i < values.Length; i++)
                {
                    pointCollection.Add(new Point(i, max - values[i]));
                }
                pointCollection.Add(new Point(values.Length - 1, max));
                (dependencyObject as HistogramPlayer).Points = pointCollection;
            }
        }

        /// <summary>
        /// Weights neighbours 0.25, 0.5 and 0.25, and the int cast truncates toward zero. For
        /// [4,8,0], the middle value is 1+4+0 = 5. The first and last entries stay 0, so arrays
        /// shorter than three come back all zeros.
        /// </summary>
        private static int[] SmoothHistogram(sbyte[] originalValues)
        {
            var smoothedValues = new int[originalValues.Length];
            var kernelFilter = new[] {0.25, 0.5, 0.25};
            for (var i = 1; i < originalValues.Length - 1; i++)
            {
                double smoothedValue = 0;
                for (var j = 0; j < kernelFilter.Length; j++)
                {
                    smoothedValue += originalValues[i - 1 + j] * kernelFilter[j];
                }
                smoothedValues[i] = (int)smoothedValue;
            }
            return smoothedValues;
        }
    }
}
