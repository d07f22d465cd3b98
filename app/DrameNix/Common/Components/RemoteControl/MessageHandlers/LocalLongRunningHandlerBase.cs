/*
 * Base for handlers that run Execute over and over on a background task until Stop is called or
 * Start is called again. Start cancels the previous loop and gives each new loop its own token
 * source, so only one loop keeps running. Errors other than cancellation are logged as warnings,
 * and the loop waits Interval after every pass, whether it succeeded or failed.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using C9RemoteContracts;
using DrameNix.Common.Concurrency;
using DrameNix.Contracts;
using C9Logging.Contracts;

namespace DrameNix.Common.Components.RemoteControl.MessageHandlers
{
    public abstract class LocalLongRunningHandlerBase : ILocalLongRunningHandler
    {
        private readonly ITaskFactory _taskFactory;
        private readonly ILogService _logService;
        private CancellationTokenSource _cancellationTokenSource;

        protected LocalLongRunningHandlerBase(TimeSpan interval, ITaskFactory taskFactory, ILogService logService)
        {
            _taskFactory = taskFactory;
            _logService = logService;
            Interval = interval;
        }

        public void Start()
        {
            _cancellationTokenSource?.Cancel();
            _cancellationTokenSource?.Dispose();
            _cancellationTokenSource = new CancellationTokenSource();
            // The loop keeps its own reference, so when a later Start replaces the field, the old
            // loop still sees its own cancellation and ends.
            var localTokenSource = _cancellationTokenSource;
            _taskFactory.StartNew(async () =>
            {
                // The bool result of Execute is ignored, so the loop goes on whether it returns
                // true or false.
                while (!localTokenSource.IsCancellationRequested)
                {
                    try
                    {
                        // A failed Execute is logged and the loop waits Interval before the next
                        // pass as well.
                        await Execute(localTokenSource.Token);
                        await _taskFactory.Delay(Interval, localTokenSource.Token);
                    }
                    catch (TaskCanceledException)
                    {
                    }
                    catch (Exception e)
                    {
                        _logService.Warn(e, $"The following error was raised while reading on the remote websocket: {e.Message}");
                        await _taskFactory.Delay(Interval, localTokenSource.Token);
                    }
                }
            });
        }

        public void Stop()
        {
            // Does nothing if the handler was never started. Afterwards Start can create a new
            // loop.
            _cancellationTokenSource?.Cancel();
            _cancellationTokenSource?.Dispose();
            _cancellationTokenSource = null;
        }

        public TimeSpan Interval { get; }

        public abstract Task<bool> Execute(CancellationToken ct);
    }
}
