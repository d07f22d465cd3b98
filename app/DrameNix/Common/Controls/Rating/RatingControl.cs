/*
 * Rating input control in which Rate is the committed value, bound two-way, and PreviewRate is the
 * hovered value, raised through INotifyPropertyChanged rather than stored as a dependency
 * property. Both commands take a Rate as their parameter. Preview sets the hovered value. Rate
 * either commits the value or, when it matches the current rate, clears to Rate.None, and then
 * resets the preview.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using JetBrains.Annotations;
using Prism.Commands;

namespace DrameNix.Common.Controls.Rating
{
    public class RatingControl : Control, INotifyPropertyChanged
    {
        public static readonly DependencyProperty RateProperty =
            DependencyProperty.Register("Rate", typeof(Rate), typeof(RatingControl),
                new FrameworkPropertyMetadata(Rate.None, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        private Rate _previewRate;

        public RatingControl()
        {
            OnPreviewRateCommand = new DelegateCommand<object>(OnPreviewExecuted);
            OnRateCommand = new DelegateCommand<object>(OnRateExecuted);
            PreviewRate = Rate.None;
        }

        private void OnRateExecuted(object o)
        {
            // The parameter must be a boxed Rate; any other type fails the unboxing cast.
            var currentPreviewRate = (Rate) o;

            // Clicking the value that is already committed toggles the rating off.
            if (currentPreviewRate == Rate)
            {
                Rate = Rate.None;
            }
            else
            {
                Rate = currentPreviewRate;
            }

            // Resets the hover so the converter falls back to showing only the committed stars.
            PreviewRate = Rate.None;
        }

        private void OnPreviewExecuted(object o)
        {
            var currentPreviewRate = (Rate) o;

            PreviewRate = currentPreviewRate;
        }

        public ICommand OnRateCommand { get; }

        public ICommand OnPreviewRateCommand { get; }

        public Rate Rate
        {
            get => (Rate) GetValue(RateProperty);

            set => SetValue(RateProperty, value);
        }

        public Rate PreviewRate
        {
            get => _previewRate;
            set
            {
                // Setting an equal value raises no change event.
                if (value == _previewRate) return;
                _previewRate = value;
                RaisePropertyChanged();
            }
        }

        [NotifyPropertyChangedInvocator]
        protected virtual void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
