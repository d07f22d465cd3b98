/*
 * A ticking clock for binding: once started, a one-second System.Timers timer writes the current
 * time into CurrentTime. The timer raises PropertyChanged from its thread-pool thread.
 */
using System;
using System.Timers;

using Prism.Mvvm;

namespace DrameNix.Common.Pbx
{  
    public class IdleClock : BindableBase, IIdleClock
    {
        private readonly Timer _idleClockTimer = new Timer { Interval = 1000.0 };
        private DateTime _currentTime;

        public IdleClock()
        {
            _idleClockTimer.Elapsed += (sender, args) => { CurrentTime = DateTime.Now; };
        }

        public void Start()
        {
            if (!_idleClockTimer.Enabled)
            {
                // Set at once so the value is fresh before the first tick a second later; the
                // Enabled check makes repeated Start calls do nothing.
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
            get { return _currentTime; }
            private set { SetProperty(ref _currentTime, value); }
        }
    }
}
