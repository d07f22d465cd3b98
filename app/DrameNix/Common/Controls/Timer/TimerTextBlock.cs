/*
 * A TextBlock that shows the time elapsed since StartTime, refreshed by a one-second
 * DispatcherTimer. TryUpdate is the only path: StartTime changes, visibility changes and timer
 * ticks all call it. It keeps the timer running only while the block is visible and StartTime is
 * set.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using DrameNix.Common.Extensions;
using JetBrains.Annotations;

namespace DrameNix.Common.Controls.Timer
{

  // automatic timer that counts since since a specific date time
  public class TimerTextBlock : TextBlock, INotifyPropertyChanged
  {
    private readonly DispatcherTimer _timer;

    public static readonly DependencyProperty StartTimeProperty = DependencyProperty.Register(
      nameof(StartTime),
      typeof(DateTime),
      typeof(TimerTextBlock),
      new PropertyMetadata(default(DateTime), OnStartTimeChanged));

    public TimerTextBlock()
    {
      IsVisibleChanged += OnVisibilityChanged;
      _timer = new DispatcherTimer {Interval = TimeSpan.FromSeconds(1)};
      _timer.Tick += TimerOnTick;
      // Placeholder shown until the first TryUpdate call replaces it.
      Text = "00:00";
    }

    public DateTime StartTime 
    { 
      get => (DateTime)GetValue(StartTimeProperty);
      set => SetValue(StartTimeProperty, value);
    }

    private static void OnStartTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      (d as TimerTextBlock)?.TryUpdate();
    }

    private void OnVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      TryUpdate();
    }

    /// <summary>
    /// A default StartTime counts as unset. Either that or a hidden block stops the timer and
    /// blanks the text, so hidden blocks do no ticking.
    /// </summary>
    private void TryUpdate()
    {
      if (StartTime != default(DateTime)
          && IsVisible)
      {
        Text = StartTime.ToElapsedSeconds();
        _timer.Start();
      }
      else
      {
        _timer.Stop();
        Text = string.Empty;
      }
    }

    private void TimerOnTick(object sender, EventArgs e)
    {
      TryUpdate();
    }

    public event PropertyChangedEventHandler PropertyChanged;

    [NotifyPropertyChangedInvocator]
    protected virtual void RaisePropertyChanged([CallerMemberName] string propertyName = null)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

  }
}
