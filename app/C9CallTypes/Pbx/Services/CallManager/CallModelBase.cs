/*
 * Tracks a call's start, connect and hold timestamps and runs a repeating hold-recall tone while a
 * call stays on hold. TryHoldTimer and TryStartHoldRecall take the previous and the current
 * CallUiStates, so callers pass each state transition to them. Entering OnHold or OnUHold, when
 * the extension allows recall for that kind of hold, starts a background loop. After a delay the
 * loop marks IsHoldRecall on the dispatcher, fires a call update and plays the recall tone, then
 * repeats until the shared CancellationTokenSource is cancelled. Setting IsEnded to true runs both
 * methods again to clear the hold stamp and stop any recall.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using C9CallTypes.Pbx.Contracts.Services.CallManager;
using C9CallTypes.Pbx.Contracts.Services.ExtensionServices;
using C9CallTypes.Pbx.Contracts.Services.PbxServices.Models;
using C9CallTypes.Pbx.Contracts.Services.SipServices;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DispatcherProvider;
using Prism.Mvvm;
using IDispatcherProvider = DrameNix.Common.DispatcherProvider.IDispatcherProvider;

namespace C9CallTypes.Pbx.Services.CallManager
{
    public abstract class CallModelBase : BindableBase, ICallModelBase
    {
        /// <summary>
        /// Seconds between repeated recall tones; it is also the first wait for a plain OnHold.
        /// </summary>
        private const int HoldRecallToneDelay = 30;
        /// <summary>
        /// First wait in seconds before the first tone for OnUHold; every later tone uses
        /// HoldRecallToneDelay.
        /// </summary>
        private const int HoldRecallUHoldInitialDelay = 60;

        private readonly IDispatcherProvider _dispatcherProvider;
        private readonly ITaskFactory _taskFactory;
        protected readonly ICallManager CallManager;
        private DateTime _callStartTime;
        private DateTime _callDurationStartTime;
        private bool _isHoldRecall;
        private bool _isEnded;
        /// <summary>
        /// Cancels the current recall loop; it is replaced each time a new loop starts and
        /// cancelled when hold is left or the call ends.
        /// </summary>
        private CancellationTokenSource _holdRecallTokenSource;
        private DateTime _callHoldStartTime;

        public abstract CallUiStates CallState { get; set; }
        public abstract string GetExtensionNumber();
        public abstract IExtension CallExtension { get; set; }
        public abstract bool IsMuted { get; set; }
        public abstract bool RemoteLocked { get; set; }

        protected CallModelBase(
            ITaskFactory taskFactory,
            IDispatcherProvider dispatcherProvider,
            ICallManager callManager)
        {
            _taskFactory = taskFactory;
            _dispatcherProvider = dispatcherProvider;
            CallManager = callManager;
        }

        public DateTime CallStartTime
        {
            get => _callStartTime;
            set => SetProperty(ref _callStartTime, value);
        }

        public DateTime CallDurationStartTime
        {
            get => _callDurationStartTime;
            set => SetProperty(ref _callDurationStartTime, value);
        }

        public DateTime CallHoldStartTime
        {
            get => _callHoldStartTime;
            set => SetProperty(ref _callHoldStartTime, value);
        }

        public bool IsEnded
        {
            get => _isEnded;
            set
            {
                SetProperty(ref _isEnded, value);

                // Only a change to ended triggers cleanup; passing CallState as both states skips
                // the start branches, so TryHoldTimer resets the hold stamp and TryStartHoldRecall
                // cancels the loop and clears any active recall.
                if (!value)
                    return;

                TryHoldTimer(CallState, CallState);
                TryStartHoldRecall(CallState, CallState);
            }
        }

        public bool IsHoldRecall
        {
            get => _isHoldRecall;
            set => SetProperty(ref _isHoldRecall, value);
        }

        public async Task StartCallEnded(int delayInSeconds, Action<ICallModel> executionTask)
        {
            // Waits through the injected task factory, then runs the action on the dispatcher
            // thread, passing this instance as CallModel.
            await _taskFactory.Delay(TimeSpan.FromSeconds(delayInSeconds));
            _dispatcherProvider.Dispatcher.Invoke(() => { executionTask.Invoke(this as CallModel); });
        }

        public void CallConnected()
        {
            CallDurationStartTime = DateTime.Now;
        }

        /// <summary>
        /// Stamps the hold start only when moving from a non-hold state into OnHold or OnUHold;
        /// moving between the two hold states keeps the stamp. For example, Connected to OnHold
        /// sets it to now, OnHold to OnUHold leaves it, and OnUHold to Connected resets it to
        /// MinValue.
        /// </summary>
        protected void TryHoldTimer(CallUiStates preState, CallUiStates curState)
        {
            if ((preState != CallUiStates.OnHold && preState != CallUiStates.OnUHold) &&
                (curState == CallUiStates.OnHold || curState == CallUiStates.OnUHold))
            {
                CallHoldStartTime = DateTime.Now;
                return;
            }

            if ((curState != CallUiStates.OnHold && curState != CallUiStates.OnUHold) || IsEnded)
            {
                CallHoldStartTime = DateTime.MinValue;
            }
        }

        protected void TryStartHoldRecall(CallUiStates preState, CallUiStates curState)
        {
            // While a recall is active or the call has ended, no new loop starts; this branch only
            // stops an existing loop, so OnHold to OnUHold during a recall keeps the tones going.
            if (IsHoldRecall || IsEnded)
            {
                if ((curState != CallUiStates.OnHold && curState != CallUiStates.OnUHold) || IsEnded)
                {
                    _holdRecallTokenSource?.Cancel();

                    if (IsHoldRecall)
                    {
                        IsHoldRecall = false;
                        CallManager.FireCallUpdate(this);
                        CallManager.StopHoldRecallTone(this);
                    }
                }

                return;
            }

            if ((preState != CallUiStates.OnHold && preState != CallUiStates.OnUHold) &&
                (curState == CallUiStates.OnHold || curState == CallUiStates.OnUHold))
            {
                // Reads the CallState property rather than curState to pick which recall flag
                // applies, and a missing extension disables recall.
                if (CallExtension == null || (CallState == CallUiStates.OnHold && !CallExtension.IHoldRecallEnabled) ||
                    (CallState == CallUiStates.OnUHold && !CallExtension.UHoldRecallEnabled))
                {
                    return;
                }

                var delayTimeSpan = CallState == CallUiStates.OnHold
                    ? TimeSpan.FromSeconds(HoldRecallToneDelay)
                    : TimeSpan.FromSeconds(HoldRecallUHoldInitialDelay);

                // Stops and disposes any earlier loop first so only one loop can play tones.
                _holdRecallTokenSource?.Cancel();
                _holdRecallTokenSource?.Dispose();

                var tokenSource = new CancellationTokenSource();
                _holdRecallTokenSource = tokenSource;

                _taskFactory.StartNew(async () =>
                {
                    try
                    {
                        while (true)
                        {
                            // A cancelled wait ends the loop through the TaskCanceledException
                            // catch below.
                            await _taskFactory.Delay(delayTimeSpan, tokenSource.Token);
                            // After the first wait the interval drops to 30 seconds, so OnUHold
                            // tones play at 60, 90, 120 seconds and OnHold tones at 30, 60, 90.
                            delayTimeSpan = TimeSpan.FromSeconds(HoldRecallToneDelay);
                            _dispatcherProvider.Dispatcher.Invoke(() =>
                            {
                                // Cancellation can arrive between the wait and the dispatcher
                                // call; this check stops a tone after hold has ended.
                                if (tokenSource.IsCancellationRequested)
                                    return;

                                // Only the first tone sets IsHoldRecall and fires an update; later
                                // passes just replay the tone.
                                if (!IsHoldRecall)
                                {
                                    IsHoldRecall = true;
                                    CallManager.FireCallUpdate(this);
                                }

                                CallManager.PlayHoldRecallTone(this);
                            });
                        }
                    }
                    catch (TaskCanceledException)
                    {
                        // canceled do nothing
                    }
                });
            }
            else if ((preState == CallUiStates.OnHold || preState == CallUiStates.OnUHold) &&
                curState != CallUiStates.OnHold && curState != CallUiStates.OnUHold)
            {
                // Leaving hold before any recall has fired clears the stamp and cancels the
                // pending first tone.
                CallHoldStartTime = DateTime.MinValue;
                _holdRecallTokenSource?.Cancel();
            }
        }
    }
}
