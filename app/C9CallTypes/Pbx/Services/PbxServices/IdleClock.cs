/*
 * Publishes the current time as a bindable property, refreshed once a second by a timer while
 * started; Start and Stop are guarded by the timer's Enabled state, so repeated calls do nothing.
 */
namespace C9CallTypes.Pbx.Services.PbxServices
{
	#region

	using System;
	using System.Timers;
	using C9CallTypes.Pbx.Contracts.Services.PbxServices;
	using Prism.Mvvm;

	#endregion

	public class IdleClock : BindableBase, IIdleClock
	{
		private DateTime _currentTime;

		private readonly Timer _idleClockTimer = new Timer {Interval = 1000};

		public IdleClock()
		{
			_idleClockTimer.Elapsed += (sender, args) =>
			{
				CurrentTime = DateTime.Now;
			};
		}

		public void Start()
		{
			if (!_idleClockTimer.Enabled)
			{
				// Set immediately so bound views show the time now rather than up to one second
				// later at the first tick.
				CurrentTime = DateTime.Now;
				_idleClockTimer.Enabled = true;
				_idleClockTimer.Start();
			}
		}

		public void Stop()
		{
			if (_idleClockTimer.Enabled)
			{
				_idleClockTimer.Stop();
				_idleClockTimer.Enabled = false;
			}
		}

		public DateTime CurrentTime
		{
			get => _currentTime;
			private set => SetProperty(ref _currentTime, value);
		}
	}
}
