/*
 * Completes a TaskCompletionSource with a result, or, when it is already completed, returns a new
 * one already completed with that result; callers must keep the returned instance.
 */
using System.Threading.Tasks;

namespace DrameNix.Common.Extensions
{
	public static class TaskCompletionSourceExtensions
	{
		public static TaskCompletionSource<T> RenewAndSetResult<T>(this TaskCompletionSource<T> tcs, T result)
		{
			if (!tcs.Task.IsCompleted)
			{
				tcs.SetResult(result);
				return tcs;
			}

			var taskCompletionSource = new TaskCompletionSource<T>(TaskCreationOptions
				.RunContinuationsAsynchronously);

			taskCompletionSource.SetResult(result);
			return taskCompletionSource;
		}
	}
}
