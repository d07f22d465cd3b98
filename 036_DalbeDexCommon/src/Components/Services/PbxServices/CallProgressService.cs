/*
 * Holds a short-lived flag that is true while a click action runs and clears itself two seconds
 * after the latest start, unless it is stopped first.
 */
using DrameNix.Common.Concurrency;
using System;
using System.Threading;


namespace DalbeDex.Common.Components.Services.PbxServices
{
    public class CallProgressService : ICallProgressService
    {
        private readonly ITaskFactory                          _taskFactory;
        private          CancellationTokenSource _cts;

        public CallProgressService (ITaskFactory taskFactory)
        {
            _taskFactory = taskFactory;
        }

        public bool IsExecutingClickAction { get; private set; }

        public void StartExecutingClickAction ()
        {
            // Cancels the previous click's timer so that only the newest start can clear the flag.
            _cts?.Cancel();
            var cts = new CancellationTokenSource();
            _cts = cts;

            IsExecutingClickAction = true;

            _taskFactory.DelayAndContinue(
                TimeSpan.FromSeconds(2),
                _cts.Token,
                _ =>
                {
                    // Checks this click's own source, so a callback from an older timer that
                    // still runs after its cancellation does not clear a newer click's flag.
                    if (!cts.IsCancellationRequested)
                    {
                        IsExecutingClickAction = false;
                    }
                });
        }

        public void StopExecutingClickAction ()
        {
            // Clears the flag at once; cancelling keeps the pending timer callback from acting.
            _cts?.Cancel();
            IsExecutingClickAction = false;
        }
    }
}
