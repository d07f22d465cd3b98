/*
 * Draws a call recording's waveform as a row of 2-pixel bars on two canvases and exposes playback
 * state as dependency properties for binding. Setting Wave runs UpdateWaveform, which reads the
 * recording length from the first element, turns the remaining samples into heights and averages
 * them into one value per bar. It then rescales the bars and draws the same shapes twice: in the
 * unplayed brush on WaveCanvas and in the played brush on PlayedCanvas. Progress, a percentage,
 * sets PlayedCanvas's width, and Seconds sets SecondsRemaining against the stored length. A click
 * on the chart is turned back into a percentage and sent through SkipCommand.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using C9Theme;

namespace QuabeVia.Components.CallHistory
{
    [ExcludeFromCodeCoverage]
    public partial class CallHistoryPlayback : INotifyPropertyChanged
    {
        /// <summary>
        /// Holds a single zero, which gives a length of zero and no samples, so only the flat
        /// baseline is drawn. Because it is the Wave default, it doesn't trigger OnWaveChanged, so
        /// nothing is drawn until Wave is first set.
        /// </summary>
        private static readonly sbyte[] DEFAULT_WAVE = new sbyte[1];

        public static readonly DependencyProperty StartCommandProperty = DependencyProperty.Register(
            "StartCommand", typeof(ICommand), typeof(CallHistoryPlayback), new PropertyMetadata(default(ICommand))
        );

        public static readonly DependencyProperty StopCommandProperty = DependencyProperty.Register(
            "StopCommand", typeof(ICommand), typeof(CallHistoryPlayback), new PropertyMetadata(default(ICommand))
        );

        public static readonly DependencyProperty BackwardCommandProperty = DependencyProperty.Register(
            "BackwardCommand", typeof(ICommand), typeof(CallHistoryPlayback), new PropertyMetadata(default(ICommand))
        );

        public static readonly DependencyProperty SkipCommandProperty = DependencyProperty.Register(
            "SkipCommand", typeof(ICommand), typeof(CallHistoryPlayback), new PropertyMetadata(default(ICommand))
        );

        /// <summary>
        /// Playback percentage, 0 to 100 as UpdateProgress and ChartClicked use it; each change
        /// resizes PlayedCanvas.
        /// </summary>
        public static readonly DependencyProperty ProgressProperty = DependencyProperty.Register(
            "Progress", typeof(int), typeof(CallHistoryPlayback), new PropertyMetadata(0, OnProgressChanged)
        );

        /// <summary>
        /// The first element is the length in seconds and every later element is one signed sample;
        /// a null or empty array falls back to DEFAULT_WAVE.
        /// </summary>
        public static readonly DependencyProperty WaveProperty = DependencyProperty.Register(
            "Wave", typeof(sbyte[]),
            typeof(CallHistoryPlayback), new PropertyMetadata(DEFAULT_WAVE, OnWaveChanged)
        );

        public static readonly DependencyProperty PlayingProperty = DependencyProperty.Register(
            "Playing", typeof(bool), typeof(CallHistoryPlayback), new PropertyMetadata(false)
        );

        public static readonly DependencyProperty SecondsProperty = DependencyProperty.Register(
            "Seconds", typeof(int), typeof(CallHistoryPlayback),
            new PropertyMetadata(0, OnSecondsChanged)
        );

        public static readonly DependencyProperty SecondsRemainingProperty = DependencyProperty.Register(
            "SecondsRemaining", typeof(int), typeof(CallHistoryPlayback), new PropertyMetadata(0)
        );

        private static void OnSecondsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as CallHistoryPlayback;
            control?.UpdateSecondsRemaining();
        }

        /// <summary>
        /// Clamped at zero, so a position past the stored length never shows a negative value: a
        /// length of 90 with Seconds at 95 gives 0. UpdateWaveform calls this too, because a new
        /// Wave changes the length.
        /// </summary>
        private void UpdateSecondsRemaining()
        {
            SecondsRemaining = Math.Max(0, _totalSeconds - Seconds);
        }

        public int SecondsRemaining
        {
            get { return (int) GetValue(SecondsRemainingProperty); }
            set { SetValue(SecondsRemainingProperty, value); }
        }

        /// <summary>
        /// Read once after InitializeComponent. All bar positions, heights and percentage
        /// conversions use these values, so later changes to WaveCanvas's size aren't picked up.
        /// </summary>
        private readonly double _canH;
        private readonly double _canW;

        public CallHistoryPlayback()
        {
            InitializeComponent();
            _canH = WaveCanvas.Height;
            _canW = WaveCanvas.Width;
        }

        public int Seconds
        {
            get { return (int) GetValue(SecondsProperty); }
            set { SetValue(SecondsProperty, value); }
        }

        public bool Playing
        {
            get { return (bool) GetValue(PlayingProperty); }
            set { SetValue(PlayingProperty, value); }
        }

        public ICommand StartCommand
        {
            get { return (ICommand) GetValue(StartCommandProperty); }
            set { SetValue(StartCommandProperty, value); }
        }

        public ICommand StopCommand
        {
            get { return (ICommand) GetValue(StopCommandProperty); }
            set { SetValue(StopCommandProperty, value); }
        }

        public ICommand BackwardCommand
        {
            get { return (ICommand) GetValue(BackwardCommandProperty); }
            set { SetValue(BackwardCommandProperty, value); }
        }

        public ICommand SkipCommand
        {
            get { return (ICommand) GetValue(SkipCommandProperty); }
            set { SetValue(SkipCommandProperty, value); }
        }

        public int Progress
        {
            get { return (int) GetValue(ProgressProperty); }
            set { SetValue(ProgressProperty, value); }
        }

        public sbyte[] Wave
        {
            get { return (sbyte[]) GetValue(WaveProperty); }
            set { SetValue(WaveProperty, value); }
        }

        private static void OnProgressChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            var source = dependencyObject as CallHistoryPlayback;
            source?.UpdateProgress((int) args.NewValue);
        }

        /// <summary>
        /// Scales the percentage to pixels: with a 300-pixel canvas, 40 gives a width of 120.
        /// </summary>
        private void UpdateProgress(int argsNewValue)
        {
            PlayedCanvas.Width = (argsNewValue / 100.0) * _canW;
        }

        private static void OnWaveChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            var source = dependencyObject as CallHistoryPlayback;
            source?.UpdateWaveform(args.NewValue as sbyte[]);
        }

        /// <summary>
        /// Taken from Wave's first element, an sbyte, so it lies between -128 and 127.
        /// </summary>
        private int _totalSeconds;

        public void UpdateWaveform(sbyte[] histogram)
        {
            // Replacing null or empty input means the rest of the method always has at least one
            // element to read.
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

            // Both brushes are cast to SolidColorBrush, so these resource keys must exist with
            // that type.
            var brushUnPlayed =
                (SolidColorBrush) Application.Current.Resources[MetroPalette.ToggledBackgroundBrush];
            var brushPlayed =
                (SolidColorBrush) Application.Current.Resources[MetroPalette.ForegroundBrush];


            // Skips the length element; Calculate turns each sample into a height and keeps zero
            // as zero.
            var rms = histogram
                .Skip(1).Select(Calculate).ToList();

            WaveCanvas.Children.Clear();
            PlayedCanvas.Children.Clear();

            // With fewer than 150 samples, including DEFAULT_WAVE's none, only a baseline along
            // the bottom edge of each canvas is drawn.
            if (rms.Count < 150)
            {
                WaveCanvas.Children.Add(new Line
                {
                    X1 = 0,
                    X2 = _canW,
                    Y1 = _canH,
                    Y2 = _canH,
                    Stroke = brushUnPlayed,
                    StrokeThickness = 1
                });

                PlayedCanvas.Children.Add(new Line
                {
                    X1 = 0,
                    X2 = _canW,
                    Y1 = _canH,
                    Y2 = _canH,
                    Stroke = brushPlayed,
                    StrokeThickness = 1
                });

                return;
            }

            // Each bar takes 3 pixels, 2 wide plus a 1-pixel gap, so this is the bar count.
            var canvasWidth = (int) (_canW / 3.0);
            var numberOfItemsPerPoint = (int) Math.Floor(rms.Count / (double) canvasWidth);
            var startIndex = 0;
            // Bars from index startValue on take one extra sample, so all samples are used.
            // Example: 310 samples over 100 bars gives 3 per bar with a remainder of 10, so
            // startValue is 90. Bars 0 to 89 take 3 each (270) and bars 90 to 99 take 4 each (40).
            // With no remainder, startValue equals the bar count and no bar takes an extra sample.
            var startValue = canvasWidth - (rms.Count % canvasWidth);
            var left = 0;
            // -1 means no run of empty bars is open; otherwise it holds the x where the current
            // run started.
            var leftMove = -1;
            var leftLocation = 0;
            var items = new List<double>();


            for (var i = 0; i < canvasWidth; i++)
            {
                // startIndex is passed by ref, so each bar continues reading where the previous
                // bar stopped.
                items.Add(GetValue(rms, i, ref startIndex, numberOfItemsPerPoint, startValue));
            }

            // Zero bars are gaps, so they are kept out of the min and max.
            var barItems = items.Where(v => v != 0).ToList();

            if (barItems.Any())
            {
                var min = barItems.Min();
                var max = barItems.Max();
                // Stretches the nonzero bars linearly so the smallest becomes 3 pixels high and
                // the largest fills _canH. With _canH 40, min 12 and max 30, pivot is 37/18 and a
                // bar of 21 becomes 9*37/18+3 = 21.5. If all nonzero bars are equal, their heights
                // stay as Calculate left them.
                if (min != max)
                {
                    var range = max - min;
                    var pivot = (_canH - 3) / range;
                    items = items.Select(v => v == 0 ? 0 : (v - min) * pivot + 3).ToList();
                }
            }

            // Consecutive empty bars are merged into one baseline segment. It is drawn when the
            // next nonzero bar appears and runs from the start of the run to one pixel before that
            // bar.
            foreach (var item in items)
            {
                if (item == 0)
                {
                    if (leftMove == -1)
                    {
                        leftMove = leftLocation;
                    }
                }
                else
                {
                    if (leftMove != -1)
                    {
                        WaveCanvas.Children.Add(new Line
                            {
                                Y1 = _canH,
                                Y2 = _canH,
                                X1 = leftMove,
                                X2 = leftLocation - 1,
                                Stroke = brushUnPlayed,
                                StrokeThickness = 1
                            }
                        );
                        PlayedCanvas.Children.Add(
                            new Line
                            {
                                Y1 = _canH,
                                Y2 = _canH,
                                X1 = leftMove,
                                X2 = leftLocation - 1,
                                Stroke = brushPlayed,
                                StrokeThickness = 1
                            }
                        );
                        leftMove = -1;
                    }

                    // Bars are anchored to the bottom edge, so their top is _canH minus the
                    // height; the same bar goes onto both canvases in different brushes.
                    var rectangle = new Rectangle
                    {
                        Height = item,
                        Width = 2,
                        Fill = brushUnPlayed
                    };
                    Canvas.SetLeft(rectangle, leftLocation);
                    Canvas.SetTop(rectangle, _canH - item);
                    WaveCanvas.Children.Add(rectangle);

                    var rectangle2 = new Rectangle
                    {
                        Height = item,
                        Width = 2,
                        Fill = brushPlayed
                    };
                    Canvas.SetLeft(rectangle2, leftLocation);
                    Canvas.SetTop(rectangle2, _canH - item);
                    PlayedCanvas.Children.Add(rectangle2);
                }

                left++;
                leftLocation = left * 3;
            }

            // Closes a run of empty bars that reaches the end; it ends at the bar count times 3,
            // minus 1.
            if (leftMove != -1)
            {
                WaveCanvas.Children.Add(
                    new Line
                    {
                        Y1 = _canH,
                        Y2 = _canH,
                        X1 = leftMove,
                        X2 = leftLocation - 1,
                        Stroke = brushUnPlayed,
                        StrokeThickness = 1
                    }
                );

                PlayedCanvas.Children.Add(
                    new Line
                    {
                        Y1 = _canH,
                        Y2 = _canH,
                        X1 = leftMove,
                        X2 = leftLocation - 1,
                        Stroke = brushPlayed,
                        StrokeThickness = 1
                    }
                );
            }
        }

        /// <summary>
        /// Averages the next numberOfItemsPerPoint samples from allItemsIndex, taking one more from
        /// bar index startIndex on, and moves allItemsIndex past them. Averages under 2 come back
        /// as 0 and are drawn as gaps.
        /// </summary>
        private double GetValue(List<double> items, int index, ref int allItemsIndex, int numberOfItemsPerPoint,
            int startIndex)
        {
            var result = 0.0;
            if (index >= startIndex)
            {
                numberOfItemsPerPoint++;
            }

            for (var i = numberOfItemsPerPoint; i > 0; i--)
            {
                result += items[allItemsIndex];
                allItemsIndex++;
            }

            result /= numberOfItemsPerPoint;
            return result < 2 ? 0 : result;
        }


        /// <summary>
        /// Centres nonzero samples on the canvas: _canH/2 plus _canH/512 per unit, so -128 gives
        /// _canH/4 and 127 just under 3*_canH/4. With _canH 40, 64 gives 20 + 5 = 25. Zero stays
        /// zero and later becomes a gap.
        /// </summary>
        private double Calculate(sbyte value)
        {
            var int32 = Convert.ToInt32(value);
            return int32 == 0 ? int32 : _canH / 2.0 + _canH / 512.0 * int32;
        }

        /// <summary>
        /// Converts the click x into a percentage of _canW for SkipCommand, if one is bound: on a
        /// 300-pixel canvas, x 151 gives floor(151/3) = 50.
        /// </summary>
        private void ChartClicked(object sender, MouseButtonEventArgs e)
        {
            var point = e.GetPosition(sender as Canvas);
            var value = (int) Math.Floor(point.X / (_canW / 100.0));
            SkipCommand?.Execute(value);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void RaisePropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
