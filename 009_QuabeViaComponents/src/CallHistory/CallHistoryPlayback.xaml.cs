/*
 * Draws a call recording's waveform as a row of bars on two canvases and tracks playback against
 * it. Setting Wave runs UpdateWaveform, which reads the total length from the first array element
 * and scales the remaining samples with Calculate. GetValue then averages them into one bar per
 * three pixels, and the heights are rescaled before the same bars and silence lines are added to
 * WaveCanvas and PlayedCanvas in two brushes. Setting Progress narrows PlayedCanvas to that
 * percentage of the captured width, and Seconds with the stored total gives SecondsRemaining. A
 * click on the chart is turned back into a percentage and passed to SkipCommand.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using DrameNix.Common;
using C9Theme;

namespace QuabeVia.Components.CallHistory
{
    /// <summary>
    ///     Interaction logic for CallHistoryPlayback.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class CallHistoryPlayback : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// The command properties are only stored here; of them, only SkipCommand is invoked in
        /// this class, from ChartClicked.
        /// </summary>
        public static readonly DependencyProperty StartCommandProperty =
            DependencyProperty.Register(nameof(StartCommand), typeof(ICommand), typeof(CallHistoryPlayback),
                new PropertyMetadata(null));

        public static readonly DependencyProperty StopCommandProperty =
            DependencyProperty.Register(nameof(StopCommand), typeof(ICommand), typeof(CallHistoryPlayback),
                new PropertyMetadata(null));

        public static readonly DependencyProperty BackwardCommandProperty =
            DependencyProperty.Register(nameof(BackwardCommand), typeof(ICommand), typeof(CallHistoryPlayback),
                new PropertyMetadata(null));

        public static readonly DependencyProperty SkipCommandProperty =
            DependencyProperty.Register(nameof(SkipCommand), typeof(ICommand), typeof(CallHistoryPlayback),
                new PropertyMetadata(null));

        /// <summary>
        /// Progress is read as a percentage of the full waveform width, and every change resizes
        /// PlayedCanvas through OnProgressChanged.
        /// </summary>
        public static readonly DependencyProperty ProgressProperty =
            DependencyProperty.Register(nameof(Progress), typeof(int), typeof(CallHistoryPlayback),
                new PropertyMetadata(0, OnProgressChanged));

        /// <summary>
        /// One-element placeholder used as the Wave default and in place of null or empty input;
        /// because UpdateWaveform skips the first element, it leaves no samples and gets the flat
        /// line. A default value does not raise OnWaveChanged, so nothing is drawn until Wave is
        /// assigned.
        /// </summary>
        static readonly sbyte[] DEFAULT_WAVE = new sbyte[1];

        public static readonly DependencyProperty WaveProperty =
            DependencyProperty.Register(nameof(Wave), typeof(sbyte[]), typeof(CallHistoryPlayback),
                new PropertyMetadata(DEFAULT_WAVE, OnWaveChanged));

        public static readonly DependencyProperty PlayingProperty =
            DependencyProperty.Register(nameof(Playing), typeof(bool), typeof(CallHistoryPlayback),
                new PropertyMetadata(false));

        /// <summary>
        /// Seconds is the elapsed playback time; each change recalculates SecondsRemaining.
        /// </summary>
        public static readonly DependencyProperty SecondsProperty =
            DependencyProperty.Register(
                nameof(Seconds),
                typeof(int),
                typeof(CallHistoryPlayback),
                new PropertyMetadata(0, OnSecondsChanged));

        /// <summary>
        /// Only UpdateSecondsRemaining writes this value in this class.
        /// </summary>
        public static readonly DependencyProperty SecondsRemainingProperty =
            DependencyProperty.Register(nameof(SecondsRemaining), typeof(int), typeof(CallHistoryPlayback),
                new PropertyMetadata(0));

        /// <summary>
        /// Canvas height and width are captured once in the constructor; every bar, line and the
        /// progress width are computed from them, not from the canvas's rendered size.
        /// </summary>
        private readonly double _canH;

        private readonly double _canW;

        /// <summary>
        /// Taken from the first Wave element, which is an sbyte, so it ranges from -128 to 127.
        /// </summary>
        private int _totalSeconds;

        public event PropertyChangedEventHandler PropertyChanged;

        private static void OnSecondsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as CallHistoryPlayback)?.UpdateSecondsRemaining();
        }

        private void UpdateSecondsRemaining()
        {
            // Clamped at zero, so a position past the end or a negative total never shows a
            // negative count; e.g. total 90 and Seconds 95 give 0. Both the Seconds callback and
            // UpdateWaveform call this, so the result is right whichever of them changes last.
            SecondsRemaining = Math.Max(0, _totalSeconds - Seconds);
        }

        public int SecondsRemaining
        {
            get => (int)GetValue(SecondsRemainingProperty);
            set => SetValue(SecondsRemainingProperty, value);
        }

        public CallHistoryPlayback()
        {
            InitializeComponent();

            // Must follow InitializeComponent, which creates WaveCanvas; these read the Height and
            // Width set on the canvas, not its laid-out size.
            _canH = WaveCanvas.Height;
            _canW = WaveCanvas.Width;
        }

        public int Seconds
        {
            get => (int)GetValue(SecondsProperty);
            set => SetValue(SecondsProperty, value);
        }

        public bool Playing
        {
            get => (bool)GetValue(PlayingProperty);
            set => SetValue(PlayingProperty, value);
        }

        public ICommand StartCommand
        {
            get => (ICommand)GetValue(StartCommandProperty);
            set => SetValue(StartCommandProperty, value);
        }

        public ICommand StopCommand
        {
            get => (ICommand)GetValue(StopCommandProperty);
            set => SetValue(StopCommandProperty, value);
        }

        public ICommand BackwardCommand
        {
            get => (ICommand)GetValue(BackwardCommandProperty);
            set => SetValue(BackwardCommandProperty, value);
        }

        public ICommand SkipCommand
        {
            get => (ICommand)GetValue(SkipCommandProperty);
            set => SetValue(SkipCommandProperty, value);
        }

        public int Progress
        {
            get => (int)GetValue(ProgressProperty);
            set => SetValue(ProgressProperty, value);
        }

        public sbyte[] Wave
        {
            get => (sbyte[])GetValue(WaveProperty);
            set => SetValue(WaveProperty, value);
        }

        private static void OnProgressChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            (dependencyObject as CallHistoryPlayback)?.UpdateProgress((int)args.NewValue);
        }

        private void UpdateProgress(int argsNewValue)
        {
            // Scales the played overlay to the percentage; e.g. 40 on a 300-wide canvas gives
            // width 120. Values outside 0 to 100 are not clamped.
            PlayedCanvas.Width = (argsNewValue / 100.0) * _canW;
        }

        private static void OnWaveChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            (dependencyObject as CallHistoryPlayback)?.UpdateWaveform(args.NewValue as sbyte[]);
        }

        /// <summary>
        /// Rebuilds both canvases from scratch. The array's first element is the total seconds and
        /// the rest are signed samples.
        /// </summary>
        public void UpdateWaveform(sbyte[] histogram)
        {
            if (histogram == null || !histogram.Any())
            {
                histogram = DEFAULT_WAVE;
                _totalSeconds = 0;
            }
            else
            {
                _totalSeconds = histogram[0];
            }

            UpdateSecondsRemaining();

            // The brushes are looked up in the application resources on each redraw; the two
            // canvases get identical shapes and differ only in these colours.
            var playedBackground = (SolidColorBrush)Application.Current.Resources[MetroPalette.ForegroundBrush];
            var waveBackground = (SolidColorBrush)Application.Current.Resources[MetroPalette.ToggledBackgroundBrush];

            // Skip(1) drops the total-seconds element; Calculate turns each sample into a height
            // in pixels.
            var values = histogram.Skip(1).Select(Calculate).ToList();

            // Clearing both canvases first keeps repeated Wave changes from stacking old bars
            // under new ones.
            WaveCanvas.Children.Clear();
            PlayedCanvas.Children.Clear();

            // don't do any tricks, just draw a line
            if (values.Count < 150)
            {
                WaveCanvas.Children.Add(new Line
                {
                    X1 = 0,
                    X2 = _canW,
                    Y1 = _canH,
                    Y2 = _canH,
                    Stroke = waveBackground,
                    StrokeThickness = 1
                });

                PlayedCanvas.Children.Add(new Line
                {
                    X1 = 0,
                    X2 = _canW,
                    Y1 = _canH,
                    Y2 = _canH,
                    Stroke = playedBackground,
                    StrokeThickness = 1
                });

                return;
            }

            var numberOfLines = (int)(_canW / 3); // because they are 2 pixels wide and seperated by 1 pixel empty space
            var numberOfItemsPerPoint = (int)Math.Floor((double)values.Count / numberOfLines);
            // allItemsIndex is the cursor into values; GetValue advances it through its ref
            // parameter across all calls.
            var allItemsIndex = 0;
            // Each bar averages numberOfItemsPerPoint samples, and the bars from startIndex on
            // take one more to use up the remainder. E.g. width 300 gives 100 bars; 250 samples
            // give 2 per bar with remainder 50, so startIndex is 50, bars 0 to 49 take 2 and bars
            // 50 to 99 take 3, using exactly 250.
            var startIndex = numberOfLines - values.Count % numberOfLines;
            var pointIndex = 0;

            // lineFrom holds the x where the current run of silent bars began, or -1 when no run
            // is open; lineIndex is the x of the bar being drawn.
            var lineFrom = -1;
            var lineIndex = 0;

            // get values and if any is greater than 0, measure min and max
            var items = new List<double>();

            // The calls must run in index order, because each one consumes the next slice of
            // values through allItemsIndex.
            for (var index = 0; index < numberOfLines; index++)
            {
                items.Add(GetValue(values, index, ref allItemsIndex, numberOfItemsPerPoint, startIndex));
            }

            // Zero entries are silence and are left out of the min and max, so they stay at zero
            // after rescaling.
            var positiveItems = items.Where(v => v != 0).ToList();

            if (positiveItems.Any())
            {
                var min = positiveItems.Min();
                var max = positiveItems.Max();

                // only transform if the min is different from max
                if (min != max)
                {
                    // Maps the quietest nonzero bar to height 3 and the loudest to the full
                    // height; e.g. height 40, min 15 and max 25 give a pivot of 3.7, so 20 becomes
                    // 5 × 3.7 + 3 = 21.5 and 25 becomes 40.
                    var pivot = (_canH - 3) / (max - min);

                    items = items.Select(v => (v != 0 ? ((v - min) * pivot) + 3 : 0)).ToList();
                }
            }

            foreach (var item in items)
            {
                // A silent bar draws nothing yet; it only opens a run, which is later drawn as one
                // horizontal line along the bottom edge.
                if (item == 0d)
                {
                    if (lineFrom == -1)
                    {
                        lineFrom = lineIndex;
                    }
                }
                else
                {
                    // Sound after silence closes the open run, with a line from the run's start to
                    // the pixel just before this bar.
                    if (lineFrom != -1)
                    {
                        WaveCanvas.Children.Add(new Line
                        {
                            Y1 = _canH,
                            Y2 = _canH,
                            X1 = lineFrom,
                            X2 = lineIndex - 1,
                            Stroke = waveBackground,
                            StrokeThickness = 1
                        });

                        PlayedCanvas.Children.Add(new Line
                        {
                            Y1 = _canH,
                            Y2 = _canH,
                            X1 = lineFrom,
                            X2 = lineIndex - 1,
                            Stroke = playedBackground,
                            StrokeThickness = 1
                        });

                        lineFrom = -1;
                    }

                    var rectangle = new Rectangle
                    {
                        Height = item,
                        Width = 2,
                        Fill = waveBackground
                    };
                    Canvas.SetLeft(rectangle, lineIndex);
                    // The top is set so the bar grows upward from the bottom edge.
                    Canvas.SetTop(rectangle, _canH - item);
                    WaveCanvas.Children.Add(rectangle);

                    // Same geometry on PlayedCanvas, so the played overlay lines up bar for bar
                    // with the waveform.
                    var playedRect = new Rectangle
                    {
                        Height = item,
                        Width = 2,
                        Fill = playedBackground
                    };
                    Canvas.SetLeft(playedRect, lineIndex);
                    Canvas.SetTop(playedRect, _canH - item);
                    PlayedCanvas.Children.Add(playedRect);
                }

                // point on 2 + gap of 1
                pointIndex++;
                lineIndex = pointIndex * 3;
            }

            // A run of silence that reaches the end is still open after the loop; it is closed
            // here, ending one pixel before the slot after the last bar.
            if (lineFrom != -1)
            {
                WaveCanvas.Children.Add(new Line
                {
                    Y1 = _canH,
                    Y2 = _canH,
                    X1 = lineFrom,
                    X2 = lineIndex - 1,
                    Stroke = waveBackground,
                    StrokeThickness = 1
                });

                PlayedCanvas.Children.Add(new Line
                {
                    Y1 = _canH,
                    Y2 = _canH,
                    X1 = lineFrom,
                    X2 = lineIndex - 1,
                    Stroke = playedBackground,
                    StrokeThickness = 1
                });
            }
        }

        private double GetValue(List<double> items, int index, ref int allItemsIndex, int numberOfItemsPerPoint,
            int startIndex)
        {
            double value = 0;

            // Bars from startIndex on take one extra sample, which spreads the remainder of an
            // uneven division over the last bars.
            if (index >= startIndex)
            {
                numberOfItemsPerPoint += 1;
            }

            for (var itemsTakenIndex = numberOfItemsPerPoint; itemsTakenIndex > 0; itemsTakenIndex--)
            {
                value += items[allItemsIndex];
                allItemsIndex++;
            }

            value = value / numberOfItemsPerPoint;

            // An average below 2 pixels counts as silence and returns 0, which the drawing loop
            // treats as a gap.
            return value < 2 ? 0 : value;
        }

        private double Calculate(sbyte value)
        {
            var intVal = Convert.ToInt32(value);

            // Zero stays zero (silence). Any other sample is centred on half the height with a
            // step of height/512, so -128 to 127 spans from a quarter to about three quarters of
            // the height. E.g. height 40 and sample 64 give 20 + 0.078125 × 64 = 25.
            return intVal == 0 ? intVal : _canH / 2 + ((_canH / 512) * intVal);
        }

        private void ChartClicked(object sender, MouseButtonEventArgs e)
        {
            var position = e.GetPosition((Canvas)sender);

            // Converts the click x to a whole percentage of the width; e.g. width 300 and a click
            // at 150 pass 50. The command runs only if one is set.
            SkipCommand?.Execute((int)Math.Floor(position.X / (_canW / 100)));
        }

        protected virtual void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Raises PropertyChanged, by default with the calling member's name.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
