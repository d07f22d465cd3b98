/*
 * Keeps a call well's duration display current: after Start, a background task asks the cloud hub
 * service to refresh this call well about every 900 ms. The task keeps running until Stop cancels
 * it or another Start replaces it. Start and Stop share one token source. Each loop keeps its own
 * reference to the source it was started with, so a restarted loop never runs on under a newer
 * source. Exceptions inside the loop are swallowed, and the loop ends once its own source reports
 * cancellation.
 */
using System;
using System.Threading;
using C9CloudHub.Contracts.Elements.CallWells;
using C9CloudHub.Contracts.Services;
using C9Logging.Contracts;
using DrameNix.Common.CallWell;
using DrameNix.Common.Concurrency;

namespace C9CloudHub.Elements.CallWells
{
    /// <summary>
    /// Provides the base for a call well requiring to refresh changed call duration.
    /// </summary>
    /// <typeparam name="T"> A model of CallWell. </typeparam>
    public abstract class CloudHubCallDurationAwareCallWellBase<T> : CloudHubCallWellBase<T>,
        ICloudHubCallDurationAwareCallWell
        where T : ICallWellItem
    {
        #region Fields

        private readonly ITaskFactory _taskFactory;
        /// <summary>
        /// The source of the loop that is running now, or null after Stop or before the first
        /// Start.
        /// </summary>
        private CancellationTokenSource _tokenSource;

        #endregion

        #region Properties

        protected readonly ICloudHubService CloudHubService;

        #endregion

        #region Constructors

        protected CloudHubCallDurationAwareCallWellBase(ILogService logService, T callWellItem,
            ICloudHubService cloudHubService, ITaskFactory taskFactory) : base(logService, callWellItem, taskFactory)
        {
            CloudHubService = cloudHubService;
            _taskFactory = taskFactory;
        }

        #endregion

        public void Start()
        {
            // Cancels any loop that is already running before replacing it, so at most one refresh
            // loop is live per call well.
            _tokenSource?.Cancel();
            _tokenSource?.Dispose();

            _tokenSource = new CancellationTokenSource();
            // The loop captures this local rather than the field, so that a later Start or Stop
            // changing the field cannot make an old loop watch the wrong source.
            var localTokenSource = _tokenSource;
            _taskFactory.StartNew(() =>
            {
                while (!localTokenSource.IsCancellationRequested)
                    try
                    {
                        _taskFactory.Delay(TimeSpan.FromMilliseconds(900), localTokenSource.Token).Wait();
                        // Checked again after the wait, so a Stop during the 900 ms pause does not
                        // trigger one last refresh.
                        if (!localTokenSource.IsCancellationRequested)
                            CloudHubService.RefreshCallDurationCallWell(this);
                    }
                    catch (Exception)
                    {
                        //ignored
                    }
            });
        }

        public void Stop()
        {
            _tokenSource?.Cancel();
            _tokenSource?.Dispose();
            // Cleared so that a later Stop does not call Cancel on an already disposed source.
            _tokenSource = null;
        }
    }
}
