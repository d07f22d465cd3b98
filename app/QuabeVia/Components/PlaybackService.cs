/*
 * Drives replay of recent audio history. Commands and a press of the button-board REPLAY button
 * start, skip, rewind or stop playback through the audio control, while a background worker
 * advances a 0–100 progress value and an elapsed-seconds value for binding. Start asks the audio
 * control for a history drawing, reads its first element as the available seconds, derives the
 * tick interval from it and launches Playworker on the task factory. Stop cancels the token, wakes
 * the worker through the AutoResetEvent and waits on _syncRoot until the worker's finally block
 * clears Playing and pulses. Playing, Progress, Seconds and HistoryDrawing raise property-changed
 * notifications, and Playing also updates the button board and the function key state.
 */
using C9ButtonBoard.Contracts;
using C9ButtonBoard.Contracts.Services;
using C9CloudHub.Contracts.Services;
using C9Logging.Contracts;
using MineTra.Contracts;
using DrameNix.Common;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Concurrency;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using DrameNix.Common.FunctionKeys;

namespace QuabeVia.Components
{
    /// <summary>
    /// Request passed to Start: the playback function and, for a skip, a position on the same 0–100
    /// scale as Progress.
    /// </summary>
    public class PlaybackParam
    {
        public PlayAudioHistoryFunc Mode { get; }

        public int Position { get; }

        public PlaybackParam(PlayAudioHistoryFunc mode) : this(mode, 0)
        {
        }

        public PlaybackParam(PlayAudioHistoryFunc mode, int position)
        {
            this.Mode = mode;
            this.Position = position;
        }
    }

    public class PlaybackService : BindableBase, IPlaybackService, DrameNix.Common.Components.Audio.IPlaybackService
    {
        /// <summary>
        /// Span of history in seconds requested from the audio control; also the base of the
        /// tick-interval calculation in Start.
        /// </summary>
        private static readonly int MAXIMUM_TIME_SPAN = 120;

        /// <summary>
        /// Lets Stop wake the worker out of its per-tick wait instead of waiting out the interval.
        /// </summary>
        private readonly AutoResetEvent _autoResetEvent = new AutoResetEvent(false);
        /// <summary>
        /// Guards Playing transitions and the start/stop sequence; it is also the monitor Stop
        /// waits on until the worker finishes.
        /// </summary>
        private readonly object _syncRoot = new object();
        private readonly ILogService _logService;
        private readonly IAudioControl _audioControl;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly IButtonBoardService _buttonBoardService;
        private readonly ITaskFactory _taskFactory;
        private int _availableTotalSeconds;
        private CancellationTokenSource _cancellationTokenSource;
        private sbyte[] _historyDrawing;
        /// <summary>
        /// Tick interval in seconds, chosen so that 100 ticks span the available history; Start
        /// also uses it to convert a skip position into seconds.
        /// </summary>
        private double _pct;
        private bool _playing;
        private Task _playingTask;
        private int _progress;
        private int _seconds;
        private readonly IFunctionKeyService _functionKeyService;
        private readonly ICloudHubService _cloudHubService;

        public PlaybackService(ILogService logService,
            ITaskFactory taskFactory,
            IAudioControl audioControl,
            IUserPreferenceCacheService userPreferenceCacheService,
            IButtonBoardService buttonBoardService,
            IFunctionKeyService functionKeyService,
            ICloudHubService cloudHubService)
        {
            _logService = logService;
            _taskFactory = taskFactory;
            _audioControl = audioControl;
            _userPreferenceCacheService = userPreferenceCacheService;
            _buttonBoardService = buttonBoardService;
            _functionKeyService = functionKeyService;
            _cloudHubService = cloudHubService;

            // Play stops any current run and sends a stop to the audio control; skip and backwards
            // restart without that stop (see Start).
            StartCommand = new DelegateCommand(() => this.Start(new PlaybackParam(PlayAudioHistoryFunc.PLAYBACK_PLAY)));
            StopCommand = new DelegateCommand(() => this.Stop(true));
            // The command parameter is unboxed to int, so it must be a boxed int.
            SkipCommand = new DelegateCommand<object>(progress => this.Start(new PlaybackParam(PlayAudioHistoryFunc.PLAYBACK_SKIP, (int)progress)));
            BackwardCommand = new DelegateCommand(() => this.Start(new PlaybackParam(PlayAudioHistoryFunc.PLAYBACK_BACKWARDS)));
            ButtonBoardCommand = new DelegateCommand(this.ButtonBoardPressed);

            _buttonBoardService.ButtonPressed += OnButtonBoardButtonPressed;
        }

        public bool Playing
        {
            get => _playing;
            private set
            {
                // SetProperty returns true only on an actual change, so the button board and
                // function key are updated once per transition.
                if (SetProperty(ref _playing, value))
                {
                    _buttonBoardService.UpdateReplay(value);
                    if (!value)
                    {
                        // BeginInvoke queues the function-key update on the dispatcher without
                        // blocking the thread that cleared Playing, which is usually the worker.
                        _cloudHubService.DispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            // Turns off Replay button states across VDIs.
                            _functionKeyService.UpdateFunctionKeyState(MappedFunctionKey.Playback, FunctionState.Off);
                        }));
                    }
                }
            }
        }

        public sbyte[] HistoryDrawing
        {
            get => _historyDrawing;
            private set => SetProperty(ref _historyDrawing, value);
        }

        public int Progress
        {
            get => _progress;
            private set => SetProperty(ref _progress, value);
        }

        public ICommand StartCommand { get; }

        public ICommand StopCommand { get; }

        public ICommand SkipCommand { get; }

        public ICommand BackwardCommand { get; }

        public int Seconds
        {
            get => _seconds;
            private set => SetProperty(ref _seconds, value);
        }

        public ICommand ButtonBoardCommand { get; }

        /// <summary>
        /// Toggles playback under _syncRoot so that a concurrent toggle sees a settled Playing
        /// value. Returns true whenever a start was requested, even if Start then returns early
        /// because audio history is disabled or no history is available.
        /// </summary>
        public bool AudioPlayOrStop()
        {
            lock (_syncRoot)
            {
                if (this.Playing)
                {
                    this.StopCommand.Execute(null);
                    // The caller may want to know if THIS client should initiate the Replay, return false
                    return false;
                }

                this.StartCommand.Execute(null);
                // The caller may want to know if THIS client should initiate the Replay, return true
                return true;
            }
        }

        private void ButtonBoardPressed()
        {
            AudioPlayOrStop();
        }

        private void Playworker()
        {
            try
            {
                while (this.Playing)
                {
                    _cancellationTokenSource.Token.ThrowIfCancellationRequested();

                    // Progress counts ticks up to 100, starting from the position set by Start.
                    Progress++;

                    var size = 100.0 / _availableTotalSeconds;
                    // Converts progress into seconds. Example: with 50 available seconds, size is
                    // 2.0, so Progress 50 shows 25 seconds and Progress 99 shows ceil(49.5) = 50.
                    Seconds = (int)Math.Ceiling(Progress / size);

                    if (Progress >= 100)
                    {
                        break;
                    }

                    // Waits one tick unless Stop sets the event. With 50 available seconds, _pct
                    // is 0.5, so each tick waits 500 ms and 100 ticks take 50 seconds.
                    _autoResetEvent.WaitOne((int)(1000 * _pct));

                    if (_cancellationTokenSource.Token.IsCancellationRequested)
                    {
                        break;
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // ignore cancellation
            }
            finally
            {
                // Runs on every exit path; clearing Playing and pulsing releases Stop from its
                // Monitor.Wait loop.
                lock (_syncRoot)
                {
                    this.Playing = false;
                    Monitor.Pulse(_syncRoot);
                }
            }
        }

        private void Start(PlaybackParam parameter)
        {
            if (!_userPreferenceCacheService.General.AudioHistoryEnable)
            {
                return;
            }

            // Only PLAYBACK_PLAY sends a stop to the audio control and resets Progress and
            // Seconds; skip and backwards stop the worker and then set Progress below.
            this.Stop(parameter.Mode != PlayAudioHistoryFunc.PLAYBACK_BACKWARDS && parameter.Mode != PlayAudioHistoryFunc.PLAYBACK_SKIP);

            if (parameter.Mode == PlayAudioHistoryFunc.PLAYBACK_PLAY)
            {
                _logService.Kpi("Playback Started");
                HistoryDrawing = _audioControl.PlayAudioHistory(PlayAudioHistoryFunc.PLAYBACK_PLAY, MAXIMUM_TIME_SPAN);
            }
            else if (parameter.Mode == PlayAudioHistoryFunc.PLAYBACK_BACKWARDS)
            {
                HistoryDrawing = _audioControl.PlayAudioHistory(PlayAudioHistoryFunc.PLAYBACK_BACKWARDS, MAXIMUM_TIME_SPAN);
            }
            else if (parameter.Mode == PlayAudioHistoryFunc.PLAYBACK_SKIP)
            {
                // Position is scaled by _pct from the previous Start. With 50 available seconds
                // (_pct 0.5), position 40 requests a skip to 20 seconds.
                HistoryDrawing = _audioControl.PlayAudioHistory(PlayAudioHistoryFunc.PLAYBACK_SKIP, (int)(parameter.Position * _pct));
            }
            else
            {
                // Reached only after Stop has already ended any current run.
                throw new InvalidOperationException($"Invalid playback mode {parameter.Mode}");
            }

            lock (_syncRoot)
            {
                // An empty drawing means there is no history to play, so the function key is
                // switched off and no worker starts.
                if (!HistoryDrawing.Any())
                {
                    _cloudHubService.DispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // Turns off Replay button states across VDIs.
                        _functionKeyService.UpdateFunctionKeyState(MappedFunctionKey.Playback, FunctionState.Off);
                    }));
                    return;
                }

                Progress = parameter.Position;
                // The first element of the drawing is read as the available seconds.
                _availableTotalSeconds = HistoryDrawing[0];
                // This equals available / 100, because 1.2 / 120 is 1 / 100; that is how 100 ticks
                // span the available seconds.
                _pct = ((double)_availableTotalSeconds / MAXIMUM_TIME_SPAN) * 1.2;

                // Prevents a second worker from starting while Playing is still set.
                if (this.Playing)
                {
                    return;
                }

                this.Playing = true;
                _cancellationTokenSource = new CancellationTokenSource();
                // Each run gets a new token source because Stop disposes the previous one.
                _playingTask = _taskFactory.StartNew(Playworker);
            }
        }

        /// <summary>
        /// With sendStop, PLAYBACK_STOP is also sent to the audio control and HistoryDrawing,
        /// Progress and Seconds are reset; without it, only the worker is stopped.
        /// </summary>
        public void Stop(bool sendStop)
        {
            lock (_syncRoot)
            {
                if (!this.Playing)
                {
                    return;
                }

                // Both calls are needed, because the worker checks the token only at the top of
                // its loop and after its wait; setting the event cuts that wait short.
                _cancellationTokenSource?.Cancel();
                _autoResetEvent.Set();

                while (this.Playing)
                {
                    // Monitor.Wait releases _syncRoot so the worker's finally block can take it,
                    // clear Playing and pulse.
                    Monitor.Wait(_syncRoot);
                }

                // Task.Dispose throws on a task that has not completed, so the task is waited on
                // first.
                _playingTask.Wait();
                _playingTask?.Dispose();
                _cancellationTokenSource?.Dispose();

                if (sendStop)
                {
                    HistoryDrawing = _audioControl.PlayAudioHistory(PlayAudioHistoryFunc.PLAYBACK_STOP, 0);
                    Progress = 0;
                    Seconds = 0;
                }
            }
        }

        private void OnButtonBoardButtonPressed(int buttonNumber, bool isPressed, bool isFloat)
        {
            Boolean success = _buttonBoardService.MappingService.Mappings.TryGetValue(buttonNumber, out C9ButtonBoard.Contracts.Services.Mapping.IMapping mapping);
            // Reacts only to the press, not the release, of the button mapped to REPLAY; unmapped
            // buttons are ignored.
            if (success && mapping.Id == "REPLAY" && isPressed)
            {
                this.ButtonBoardCommand.Execute(null);
            }
        }

        /// <summary>
        /// Unsubscribes from the button board so this instance no longer receives presses; a
        /// running worker is not stopped here.
        /// </summary>
        public void Dispose()
        {
            _cancellationTokenSource?.Dispose();
            _buttonBoardService.ButtonPressed -= OnButtonBoardButtonPressed;
        }
    }
}
