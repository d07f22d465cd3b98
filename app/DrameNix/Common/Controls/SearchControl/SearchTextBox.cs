/*
 * Text box with template-facing properties for a watermark, a clear button and a search icon.
 * Every text change updates HasText at once, while SearchCommand receives the text only after 200
 * ms pass without further changes. ClearTextCommand empties the text, which in turn fires that
 * throttled search with an empty string.
 */
using System;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using C9Theme;
using Prism.Commands;

namespace DrameNix.Common.Controls.SearchControl
{
    public class SearchTextBox : EscapableTextBox
    {
        public static readonly DependencyProperty SearchCommandProperty =
           DependencyProperty.Register(nameof(SearchCommand), typeof(ICommand), typeof(SearchTextBox), new PropertyMetadata(null));

        public static readonly DependencyProperty WaterMarkProperty =
       DependencyProperty.Register(nameof(WaterMark), typeof(string), typeof(SearchTextBox), new PropertyMetadata(null));

        /// <summary>
        /// The default brush is read from application resources when the type is first initialized,
        /// so Application.Current and that resource must exist by then, and every instance shares
        /// that one brush as its default.
        /// </summary>
        public static readonly DependencyProperty WatermarkColorProperty =
        DependencyProperty.Register(nameof(WatermarkColor), typeof(SolidColorBrush), typeof(SearchTextBox), new PropertyMetadata((SolidColorBrush)Application.Current.Resources[MetroPalette.ForegroundBrush]));

        public static readonly DependencyProperty WatermarkOpacityProperty =
        DependencyProperty.Register(nameof(WatermarkOpacity), typeof(string), typeof(SearchTextBox), new PropertyMetadata("0.5"));


        /// <summary>
        /// Maintained by OnTextChanged; a value set from outside is overwritten by the next text
        /// change.
        /// </summary>
        public static readonly DependencyProperty HasTextProperty =
        DependencyProperty.Register(nameof(HasText), typeof(bool), typeof(SearchTextBox), new PropertyMetadata(false));


        public static readonly DependencyProperty ClearTextCommandProperty =
                DependencyProperty.Register(nameof(ClearTextCommand), typeof(ICommand), typeof(SearchTextBox), new PropertyMetadata(null));


        public static readonly DependencyProperty DisplayClearButtonProperty =
       DependencyProperty.Register(nameof(DisplayClearButton), typeof(bool), typeof(SearchTextBox), new PropertyMetadata(true));

        public static readonly DependencyProperty DisplaySearchIconProperty =
       DependencyProperty.Register(nameof(DisplaySearchIcon), typeof(bool), typeof(SearchTextBox), new PropertyMetadata(true));


        public SearchTextBox()
        {
            // Subscribes to TextChanged by name. Throttle emits on a timer thread, so the command
            // is posted to the dispatcher, and Text is read when the posted action runs rather
            // than when the change happened. The returned subscription is not stored.
            Observable.FromEventPattern<TextChangedEventArgs>(this, "TextChanged").Throttle(TimeSpan.FromMilliseconds(200)).Subscribe(e =>
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    SearchCommand?.Execute(Text);
                }));
            });

            // Set as a local value here, so it outranks style setters; a binding assigned later
            // replaces it.
            ClearTextCommand = new DelegateCommand(() => Text = string.Empty);
        }

        public bool DisplayClearButton
        {
            get => (bool)GetValue(DisplayClearButtonProperty);
            set => SetValue(DisplayClearButtonProperty, value);
        }

        public bool DisplaySearchIcon
        {
            get => (bool)GetValue(DisplaySearchIconProperty);
            set => SetValue(DisplaySearchIconProperty, value);
        }

        public ICommand ClearTextCommand
        {
            get => (ICommand)GetValue(ClearTextCommandProperty);
            set => SetValue(ClearTextCommandProperty, value);
        }

        public bool HasText
        {
            get => (bool)GetValue(HasTextProperty);
            set => SetValue(HasTextProperty, value);
        }

        public string WaterMark
        {
            get => (string)GetValue(WaterMarkProperty);
            set => SetValue(WaterMarkProperty, value);
        }

        public SolidColorBrush WatermarkColor
        {
            get => (SolidColorBrush)GetValue(WatermarkColorProperty);
            set => SetValue(WatermarkColorProperty, value);
        }
        public string WatermarkOpacity
        {
            get => (string)GetValue(WatermarkOpacityProperty);
            set => SetValue(WatermarkOpacityProperty, value);
        }

        public ICommand SearchCommand
        {
            get => (ICommand)GetValue(SearchCommandProperty);
            set => SetValue(SearchCommandProperty, value);
        }



        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            // The base call raises the TextChanged event that feeds the throttled search above.
            base.OnTextChanged(e);

            // Unlike the search, this updates synchronously, so HasText follows every keystroke.
            HasText = !string.IsNullOrEmpty(Text);
        }
    }
}
