/*
 * Turns an array of signed-byte samples into a closed polygon outline for a WPF control. Assigning
 * Data runs OnDataChanged, which builds a PointCollection and stores it in Points, so anything
 * bound to Points redraws. Both properties are registered to affect rendering and to bind two-way
 * by default.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using C9CallTypes.Pbx.Contracts.APIs.DistributedRecordingService.Contracts;

namespace QuabeVia.Components.CallHistory
{
    public class HistogramPlayer : ContentControl
    {
        public static readonly DependencyProperty DataProperty = DependencyProperty.Register(
            "Data", typeof(sbyte[]), typeof(HistogramPlayer), new FrameworkPropertyMetadata(null,
                FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnDataChanged));

        public PointCollection Points
        {
            get
            {
                return (PointCollection)GetValue(PointsProperty);
            }
            set
            {
                SetValue(PointsProperty, value);
            }
        }

        public static readonly DependencyProperty PointsProperty = DependencyProperty.Register(
            "Points", typeof(PointCollection), typeof(HistogramPlayer), new FrameworkPropertyMetadata(null,
                FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        [System.ComponentModel.Bindable(true)]
        public sbyte[] Data
        {
            get
            {
                return (sbyte[])GetValue(DataProperty);
            }
            set
            {
                SetValue(DataProperty, value);
            }
        }

        private static void OnDataChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            // A null Data leaves Points at its previous value instead of clearing it.
            if (e.NewValue != null && dependencyObject is HistogramPlayer)
            {
                var newData = (sbyte[])e.NewValue;
                // Enumerable.Max throws on an empty sequence, so a non-null Data must hold at
                // least one sample.
                var max = newData.Max();
                // Y is measured down from max, because WPF y grows downward. For Data {2, 5, 3},
                // max is 5 and the points are (0,5), (0,3), (1,0), (2,2), (2,5). The first and
                // last points sit on the baseline y = max, which closes the shape.
                var newPoints = new PointCollection { new Point(0, max) };
                for (var i = 0; i < newData.Length; i++)
                {
                    newPoints.Add(new Point(i, (max - newData[i])));
                }
                newPoints.Add(new Point(newData.Length - 1, max));

                (dependencyObject as HistogramPlayer).Points = newPoints;
            }
        }

        /// <summary>
        /// Applies a 0.25/0.5/0.25 weighted average over each sample and its two neighbours,
        /// truncated to int. For {4, 8, 0}, index 1 gives 1 + 4 + 0 = 5. The first and last entries
        /// are never visited and stay 0.
        /// </summary>
        static int[] SmoothHistogram(sbyte[] originalValues)
        { 
            var smoothedValues = new int[originalValues.Length];            
            var TriMask = new[]{0.25, 0.5, 0.25};
            
            for (var i = 1; i < originalValues.Length - 1; i++)
            {
                var sum = 0.0;
                for (var j = 0; j < TriMask.Length; j++)
                    sum += (originalValues[i - 1 + j] * TriMask[j]);
                smoothedValues[i] = (int)sum;
            }

            return smoothedValues;
        }
    }
}
