using System;
using System.Threading;
using System.Threading.Tasks;
using DrameNix.Common.Concurrency;

namespace DrameNix.Common.Components.Timers;

public class BasicTimer(TimeSpan timeout, Action timedOut, ITaskFactory taskFactory, CancellationTokenSource cancellationTokenSource = null)
{
    private readonly Action _timedOut = timedOut;

    private readonly ITaskFactory _taskFactory = taskFactory;


    private readonly TimeSpan _timeOut = timeout;

    private readonly CancellationTokenSource _cancellationTokenSource = cancellationTokenSource;

    private CancellationTokenSource _currentCts;

    /// <summary>
    /// After the timer has passed, it will call the action provided in the constructor
    /// </summary>
    public async Task Start()
    {
        // Cancels any run still pending, so only the latest Start can fire the callback.
        Stop();
        var localCancellationTokenSource = new CancellationTokenSource();
        _currentCts = localCancellationTokenSource;

        // Links the outer token to this run; the registration is disposed when this run's token
        // is cancelled, which ends every run, a stopped one included.
        var cancelRegistration = _cancellationTokenSource?.Token.Register(() =>

            _taskFactory.StartNew(() =>
            {
                if (localCancellationTokenSource?.IsCancellationRequested == false)
                {
                    localCancellationTokenSource?.Cancel();
                    localCancellationTokenSource?.Dispose();
                }
            }));
        localCancellationTokenSource.Token.Register(() => cancelRegistration?.Dispose());

        // The continuation runs whether the delay completes or is cancelled, so every branch
        // re-checks both tokens before acting.
        await _taskFactory.DelayAndContinue(
            _timeOut,
            localCancellationTokenSource.Token,
            _ =>
            {
                if (cancelRegistration != null)
                {
                    cancelRegistration?.Dispose();
                }
                // The callback fires only when neither the outer token nor this run's token was
                // cancelled; a null outer token counts as not cancelled.
                if (_cancellationTokenSource is not { IsCancellationRequested: true })
                {
                    if (!localCancellationTokenSource.IsCancellationRequested)
                    {
                        _timedOut();
                    }
                }
                if (localCancellationTokenSource?.IsCancellationRequested == false)
                {
                    localCancellationTokenSource?.Cancel();
                    localCancellationTokenSource?.Dispose();
                }

                // Dropping the local reference keeps later code in this run from touching the
                // disposed source.
                localCancellationTokenSource = null;
            }
        );
    }

    /// <summary>
    /// This will not resolve until after the timeout has passed
    /// </summary>
    public async Task Restart() => await Start();

    /// <summary>
    /// Will stop the timer if it's still running
    /// </summary>
    public void Stop()
    {
        // Cancels and disposes only a source not yet cancelled, so a second Stop is a no-op.
        if (_currentCts?.IsCancellationRequested == false)
        {
            _currentCts?.Cancel();
            _currentCts?.Dispose();
        }
        _currentCts = null;
    }
}
