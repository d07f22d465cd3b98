/*
 * Static helpers for background work: StartTask runs a status-returning call as a task and reports
 * either its data or an error text through a callback, RetryAction repeats a synchronous call with
 * a pause between attempts, and CheckForNetworkConnectivity throws when no usable network
 * interface is up. StartTask writes each outcome to the shared log service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using DrameNix.Common.Components.Logging;
using DrameNix.Common.Models;
using DrameNix.Contracts;
using C9Logging.Contracts;

namespace QuabeVia.Components.Community
{
    public static class TaskHelper
    {
        #region Fields

        private static readonly ILogService _logService = LogService.Instance;

        #endregion

        #region Methods

        public static void StartTask<T>(Func<StatusResponse<T>> callFunc, Action<StringOr<T[]>> callback, string methodName)
        {
            // Only one of the continuations below runs for a task that completes or faults; a
            // canceled task runs neither, so the callback is not invoked.
            var startedTask = System.Threading.Tasks.Task.Factory.StartNew(callFunc);
            startedTask.ContinueWith(task => {
                // A Status of 1 counts as success; any other status passes StatusMsg to the
                // callback instead of data.
                if (task.Result.Status != 1) {
                    _logService.Error("Get " + methodName + " task failed to download " + task.Result.StatusMsg);
                    callback?.Invoke(new StringOr<T[]>(task.Result.StatusMsg));
                } else {
                    _logService.Info("Get " + methodName + " task completed.");
                    callback?.Invoke(new StringOr<T[]>(task.Result.Data.ToArray()));
                }
            }, System.Threading.Tasks.TaskContinuationOptions.OnlyOnRanToCompletion);
            startedTask.ContinueWith(task => {
                _logService.Error(string.Format("Get {0} task failed to download {1}", methodName, task.Exception));
                callback?.Invoke(new StringOr<T[]>(task.Exception.ToString()));
            }, System.Threading.Tasks.TaskContinuationOptions.OnlyOnFaulted);
        }
        public static void RetryAction(Action action, TimeSpan retryInterval, int retryCount = 3)
        {
            // Adapts the action to the generic overload, whose null result is discarded.
            RetryAction<object>(() => {
                action();
                return null;
            }, retryInterval, retryCount);
        }
        public static T RetryAction<T>(Func<T> action, TimeSpan retryInterval, int retryCount = 3)
        {
            var exceptions = new List<Exception>();

            // retryCount is the total number of attempts, with a sleep only between them: with 3
            // and two seconds, three failures take two sleeps, about four seconds, and then throw
            // an AggregateException holding all three exceptions; a count of 0 makes no attempt
            // and throws an empty one.
            for (var retry = 0; retry < retryCount; retry++) {
                try {
                    if (retry > 0)
                        Thread.Sleep(retryInterval);
                    return action();
                }
                catch (Exception ex) {
                    exceptions.Add(ex);
                }
            }
            throw new AggregateException(exceptions);
        }

        /// <summary>
        /// Returns true without inspecting the exception.
        /// </summary>
        public static bool HandleException(Exception ex)
            {
                return true;
        }

        public static void CheckForNetworkConnectivity() {
            var networkAvailable = false;
            foreach (var networkInterface in NetworkInterface.GetAllNetworkInterfaces()) {
                // Loopback and tunnel interfaces are ignored, and any other interface that is up
                // counts as connectivity.
                if (networkInterface.NetworkInterfaceType != NetworkInterfaceType.Loopback &&
                    networkInterface.NetworkInterfaceType != NetworkInterfaceType.Tunnel &&
                    networkInterface.OperationalStatus == OperationalStatus.Up) {
                    networkAvailable = true;
                }
            }

            if (!networkAvailable)
                throw new Exception("No network connection.");

        }

        #endregion
    }
}
