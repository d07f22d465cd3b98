/*
 * Static helpers for background and retried work. StartTask runs a status-returning function on a
 * task and passes the callback either the data as an array or an error text, logging each outcome.
 * RetryAction repeats a call with a pause between tries, and CheckForNetworkConnectivity throws
 * when no suitable interface is up.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using C9Logging.Contracts;
using DrameNix.Common.Components.Logging;
using DrameNix.Common.Models;

#endregion

namespace QuabeVia.Components.Community
{
	public static class TaskHelper
	{
		#region Fields

		private static readonly ILogService _logService = LogService.Instance;

		#endregion

		public static void StartTask<T>(Func<StatusResponse<T>> callFunc, Action<StringOr<T[]>> callback, string methodName)
		{
			var startedTask = Task.Factory.StartNew(callFunc);
			// Status 1 counts as success, and any other status hands StatusMsg to the callback. A
			// canceled task runs neither continuation, so the callback is not called then.
			startedTask.ContinueWith(task =>
			{
				if (task.Result.Status != 1)
				{
					_logService.Error("Get "+methodName+" task failed to download " + task.Result.StatusMsg);
					callback?.Invoke(new StringOr<T[]>(task.Result.StatusMsg));
					return;
				}

				_logService.Info("Get "+methodName+" task completed.");
				callback?.Invoke(new StringOr<T[]>(task.Result.Data.ToArray()));
			}, TaskContinuationOptions.OnlyOnRanToCompletion);
			startedTask.ContinueWith(
				task =>
				{
					_logService.Error($"Get {methodName} task failed to download {task.Exception}");
					callback?.Invoke(new StringOr<T[]>(task.Exception.ToString()));
				}, TaskContinuationOptions.OnlyOnFaulted);
		}

		public static void RetryAction(Action action, TimeSpan retryInterval, int retryCount = 3)
		{
			RetryAction<object>(() =>
			{
				action();
				return null;
			}, retryInterval, retryCount);
		}


		/// <summary>
		/// The first try runs at once and each later one after a blocking sleep. For example,
		/// retryCount 3 with every try failing gives three calls, two pauses and an
		/// AggregateException holding three exceptions. A count of zero or less throws at once with
		/// an empty AggregateException.
		/// </summary>
		public static T RetryAction<T>(Func<T> action, TimeSpan retryInterval, int retryCount = 3)
		{
			List<Exception> exceptions = new List<Exception>();

			for (int retry = 0; retry < retryCount; retry++)
			{
				try
				{
					if (retry > 0)
					{
						Thread.Sleep(retryInterval);
					}
					return action();
				}
				catch (Exception ex)
				{
					exceptions.Add(ex);
				}
			}

			throw new AggregateException(exceptions);
		}


		/// <summary>
		/// Returns true for every exception.
		/// </summary>
		public static bool HandleException(Exception ex) => true;

		public static void CheckForNetworkConnectivity()
		{
			//weigh over the interfaces and see if there is a connection
			bool isConnected = false;
			foreach (var interFace in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
			{
				// Loopback and tunnel interfaces are ignored; any other interface that is up is
				// enough.
				if ((interFace.NetworkInterfaceType != System.Net.NetworkInformation.NetworkInterfaceType.Loopback) &&
				    (interFace.NetworkInterfaceType != System.Net.NetworkInformation.NetworkInterfaceType.Tunnel))
				{
					if ((interFace.OperationalStatus == System.Net.NetworkInformation.OperationalStatus.Up))
					{
						isConnected = true;
					}
				}

			}
			if (isConnected == false) throw new Exception("No network connection.");
		}
	}
}
