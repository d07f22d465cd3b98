/*
 * Base for call models that share timing and hold handling: call start, duration and hold
 * timestamps, an ended flag, and a repeating hold-recall timer. Subclasses supply CallState,
 * CallExtension, mute and remote-lock. They call TryStartHoldRecall and TryHoldTimer with the
 * previous and new state whenever the state changes. Setting IsEnded reruns both helpers with the
 * current state so timers stop and recall is cleared. The recall loop runs on a task from
 * ITaskFactory, and each tone is marshalled onto the dispatcher, where it rechecks cancellation
 * before touching the call manager.
 */
using DalbeDex.Common.Components.Services.ExtensionServices;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.Pbx.Models;
using Prism.Mvvm;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace DalbeDex.Common.Components.CallManager
{
    public abstract class CallModelBase : BindableBase, ICallModelBase, ICallModeStateHolder
    {
        private readonly IDispatcherProvider _dispatcherProvider;
        private readonly ITaskFactory _taskFactory;
        /// <summary>
        /// Seconds between recall tones, and also the first wait for a remotely held call.
        /// </summary>
        private readonly int HoldRecallToneDelay = 30;
        /// <summary>
        /// Seconds before the first recall tone for a locally held call; later tones follow every
        /// HoldRecallToneDelay seconds.
        /// </summary>
        private readonly int HoldRecallUHoldInitialDelay = 60;

        /// <summary>
        /// The call manager
        /// </summary>
        protected readonly ICallManager CallManager;
        private DateTime _callStartTime;
        private DateTime _callDurationStartTime;
        private bool _isHoldRecall = false;
        private bool _isEnded = false;
        /// <summary>
        /// Owned by the current recall loop; replaced, after cancelling and disposing the previous
        /// one, each time a new loop starts.
        /// </summary>
        private CancellationTokenSource _holdRecallTokenSource;
        private DateTime _callHoldStartTime;

        public abstract CallUiStates CallState
        {
            get;
            set;
        }

        public abstract string GetExtensionNumber();

        public abstract Extension CallExtension
        {
            get;
            set;
        }

        public abstract bool IsMuted
        {
            get;
            set;
        }

        public abstract bool RemoteLocked
        {
            get;
            set;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CallModelBase"/> class.
        /// </summary>
        /// <param name="taskFactory">The task factory.</param>
        /// <param name="dispatcherProvider">The dispatcher provider.</param>
        /// <param name="callManager">The call manager.</param>
        protected CallModelBase(ITaskFactory taskFactory, IDispatcherProvider dispatcherProvider, ICallManager callManager)
        {
            _taskFactory = taskFactory;
            _dispatcherProvider = dispatcherProvider;
            CallManager = callManager;
        }

        /// <summary>
        /// Gets or sets the call start time.
        /// </summary>
        /// <value>
        /// The call start time.
        /// </value>
        public DateTime CallStartTime
        {
            get => _callStartTime;
            set => SetProperty(ref _callStartTime, value);
        }

        /// <summary>
        /// Gets or sets the Call duration start time.
        /// </summary>
        /// <value>
        /// The call duration start time.
        /// </value>
        public DateTime CallDurationStartTime
        {
            get => _callDurationStartTime;
            set => SetProperty(ref _callDurationStartTime, value);
        }

        /// <summary>
        /// Gets or sets the call hold start time.
        /// </summary>
        /// <value>
        /// The call hold timer.
        /// </value>
        public DateTime CallHoldStartTime
        {
            get => _callHoldStartTime;
            set => SetProperty(ref _callHoldStartTime, value);
        }

        public bool IsEnded
        {
            get => _isEnded; set
            {
                // The cleanup below runs on every assignment of true, even when the flag was
                // already set.
                SetProperty(ref _isEnded, value);
                if (value)
                {
                    // Passing the current state as both previous and new state makes TryHoldTimer
                    // reset the hold timestamp and sends TryStartHoldRecall into its
                    // cancel-and-clear branch, because IsEnded is now true.
                    TryHoldTimer(CallState, CallState);
                    TryStartHoldRecall(CallState, CallState);
                }
            }
        }

        public bool IsHoldRecall
        {
            get => _isHoldRecall;
            set => SetProperty(ref _isHoldRecall, value);
        }

        /// <summary>
        /// Starts the call ended.
        /// </summary>
        public async Task StartCallEnded(int delayInSeconds, Action<CallModel> executionTask)
        {
            // Waits through the task factory, then runs the callback on the dispatcher. The `as`
            // cast passes null when this instance is not a CallModel.
            await _taskFactory.Delay(TimeSpan.FromSeconds(delayInSeconds));
            _dispatcherProvider.Dispatcher.Invoke(() => executionTask.Invoke(this as CallModel));
        }

        /// <summary>
        /// Calls the connected.
        /// </summary>
        public void CallConnected()
        {
            // Stamps the moment the call connected; StopCall resets it to default.
            CallDurationStartTime = DateTime.Now;
        }

        /// <summary>
        /// Try to start the Hold timer if any event happen to onhold call.
        /// </summary>
        protected void TryHoldTimer(CallUiStates preState, CallUiStates curState)
        {
            // Entering hold from a non-held state stamps the hold start; a move between RemoteHeld
            // and LocalHeld keeps the original stamp.
            if (preState != CallUiStates.RemoteHeld && preState != CallUiStates.LocalHeld)
            {
                if (curState == CallUiStates.RemoteHeld || curState == CallUiStates.LocalHeld)
                {
                    CallHoldStartTime = DateTime.Now;
                    return;
                }
            }

            // Any non-held state, or an ended call, clears the stamp back to default(DateTime).
            if ((curState != CallUiStates.RemoteHeld && curState != CallUiStates.LocalHeld) || IsEnded)
            {
                CallHoldStartTime = new DateTime();
            }
        }

        /// <summary>
        /// Try to start Hold recall if any event happen to onhold call.
        /// </summary>
        protected void TryStartHoldRecall(CallUiStates preState, CallUiStates curState)
        {
            // A new loop may start only while no recall is showing and the call is not ended;
            // otherwise control goes to the else branch, which stops recall once the call leaves
            // hold or ends.
            if (!IsHoldRecall && !IsEnded)
            {
                if (preState != CallUiStates.RemoteHeld && preState != CallUiStates.LocalHeld)
                {
                    if (curState == CallUiStates.RemoteHeld || curState == CallUiStates.LocalHeld)
                    {
                        // No loop starts when there is no extension, or when the extension
                        // disables recall for the kind of hold entered: IHoldRecallEnabled governs
                        // RemoteHeld and UHoldRecallEnabled governs LocalHeld.
                        if (CallExtension == null ||
                            (CallState == CallUiStates.RemoteHeld && !CallExtension.IHoldRecallEnabled) ||
                            (CallState == CallUiStates.LocalHeld && !CallExtension.UHoldRecallEnabled))
                        {
                            return;
                        }

                        // E.g. LocalHeld waits 60 s for the first tone and RemoteHeld waits 30 s;
                        // after each tone the wait becomes 30 s.
                        var delayTimeSpan = CallState == CallUiStates.RemoteHeld
                            ? TimeSpan.FromSeconds(HoldRecallToneDelay)
                            : TimeSpan.FromSeconds(HoldRecallUHoldInitialDelay);

                        // Stops and disposes any earlier loop before its replacement takes over
                        // the field, so only the latest loop can fire.
                        _holdRecallTokenSource?.Cancel();
                        _holdRecallTokenSource?.Dispose();
                        var tokenSource = new CancellationTokenSource();
                        _holdRecallTokenSource = tokenSource;
                        _ = _taskFactory.StartNew(async () =>
                        {
                            try
                            {
                                while (true)
                                {
                                    // Cancelling the token ends the wait and the loop; the catch
                                    // below expects this to surface as TaskCanceledException.
                                    await _taskFactory.Delay(delayTimeSpan, tokenSource.Token);

                                    void InvokeAction()
                                    {
                                        // Cancellation can arrive between the delay finishing and
                                        // this dispatched action running, so it is checked again
                                        // here.
                                        if (tokenSource.IsCancellationRequested)
                                        {
                                            return;
                                        }

                                        // Only the first tone sets IsHoldRecall and announces the
                                        // update; every tone, first or later, is played.
                                        if (!IsHoldRecall)
                                        {
                                            IsHoldRecall = true;
                                            CallManager.FireCallUpdate(this);
                                        }
                                        CallManager.PlayHoldRecallTone(this);
                                    }

                                    _dispatcherProvider.Dispatcher.Invoke(InvokeAction);
                                    delayTimeSpan = TimeSpan.FromSeconds(HoldRecallToneDelay);
                                }
                            }
                            catch (TaskCanceledException)
                            {
                                //Intentionally not to do anything.
                            }
                        });
                        return;
                    }
                }

                // Leaving hold before any recall fired clears the hold stamp and cancels the
                // pending loop.
                if ((preState == CallUiStates.RemoteHeld || preState == CallUiStates.LocalHeld) &&
                    (curState != CallUiStates.RemoteHeld && curState != CallUiStates.LocalHeld))
                {
                    CallHoldStartTime = new DateTime();
                    _holdRecallTokenSource?.Cancel();
                    return;
                }
            }
            else if ((curState != CallUiStates.RemoteHeld && curState != CallUiStates.LocalHeld) || IsEnded)
            {
                _holdRecallTokenSource?.Cancel();
                if (IsHoldRecall)
                {
                    IsHoldRecall = false;
                    CallManager.FireCallUpdate(this);
                    CallManager.StopHoldRecallTone(this);
                }
            }
        }
    }
}
