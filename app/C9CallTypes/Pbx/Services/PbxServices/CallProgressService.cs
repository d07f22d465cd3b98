/*
 * Tracks whether a click action is in progress: starting raises IsExecutingClickAction for two
 * seconds, stopping clears it at once, and each start cancels the previous start's pending reset.
 */
namespace C9CallTypes.Pbx.Services.PbxServices
{
	#region

	using System;
	using System.Threading;
	using C9CallTypes.Pbx.Contracts.Services.PbxServices;
	using DrameNix.Common.Concurrency;

	#endregion

	public class CallProgressService : ICallProgressService
	{
		private readonly ITaskFactory _taskFactory;

		private CancellationTokenSource _cts;

		public CallProgressService(ITaskFactory taskFactory)
		{
			_taskFactory = taskFactory;
		}

		public bool IsExecutingClickAction { get; private set; }

		public void StartExecutingClickAction()
		{
			_cts?.Cancel();
			// The continuation checks this local source, not the field, so an older start that a
			// newer one cancelled never clears the flag early.
			var cts = new CancellationTokenSource();
			_cts = cts;
			IsExecutingClickAction = true;
			_taskFactory.DelayAndContinue(TimeSpan.FromSeconds(2), _cts.Token, _ =>
			{
				if (!cts.IsCancellationRequested)
				{
					IsExecutingClickAction = false;
				}
			});
		}

		public void StopExecutingClickAction()
		{
			_cts?.Cancel();
			IsExecutingClickAction = false;
		}
	}
}
