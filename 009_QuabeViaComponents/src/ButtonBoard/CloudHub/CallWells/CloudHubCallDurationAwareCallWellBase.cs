/*
 * Adds a repeating call-duration refresh to a cloud hub call well. Start replaces any running loop
 * with a background task that waits 900 ms and then asks the hub service to refresh this well,
 * repeating until its token is cancelled. Stop cancels the loop and clears the token source.
 */
namespace QuabeVia.Components.ButtonBoard.CloudHub.CallWells
{
    using DrameNix.Common.CallWell;
    using DrameNix.Common.Concurrency;
    using DrameNix.Common.DialPadState.CloudHub;
    using System;
    using System.Threading;

    public abstract class CloudHubCallDurationAwareCallWellBase<T> : CloudHubCallWellBase<T>, ICloudHubCallDurationAwareCallWell
        where T : ICallWellItem
    {
        private readonly ITaskFactory _taskFactory;
        private CancellationTokenSource _tokenSource;
        protected readonly ICloudHubService CloudHubService;
        protected CloudHubCallDurationAwareCallWellBase(C9Logging.Contracts.ILogService logService, T callWellItem, ICloudHubService cloudHubService, ITaskFactory taskFactory) : base(logService, callWellItem, taskFactory)
        {
            this.CloudHubService = cloudHubService;
            this._taskFactory = taskFactory;
        }

        public void Start()
        {
            _tokenSource?.Cancel();
            _tokenSource?.Dispose();
            _tokenSource = new CancellationTokenSource();
            // The loop keeps its own token source, so a later Start or Stop that cancels and
            // replaces the field ends this loop without it watching the new one.
            var localTokenSource = _tokenSource;
            _taskFactory.StartNew(() =>
            {
                while (!localTokenSource.IsCancellationRequested)
                {
                    try
                    {
                        // Cancelling during the delay makes Wait throw; the catch swallows it and
                        // the loop condition then exits.
                        _taskFactory.Delay(TimeSpan.FromMilliseconds(900), localTokenSource.Token).Wait();
                        if (!localTokenSource.IsCancellationRequested)
                        {
                            this.CloudHubService.RefreshCallDurationCallWell(this);
                        }
                    }
                    catch (Exception)
                    {
                        // ignore all errors.
                    }
                }
            });
        }

        public void Stop()
        {
            _tokenSource?.Cancel();
            _tokenSource?.Dispose();
            _tokenSource = null;
        }
    }
}
