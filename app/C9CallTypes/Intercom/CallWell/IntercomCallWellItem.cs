/*
 * Wraps one intercom connection as a call well entry and reports itself to the cloud hub whenever
 * its readiness is rechecked. Readiness is fixed at construction, then can only change from false
 * to true through UpdateIsReady. Releasing forwards to the underlying object's release command
 * when that object handles button presses; Initialise ignores the previous item.
 */
using C9CallTypes.Intercom.Contracts;
using C9CloudHub.Contracts.Services;
using C9Logging.Contracts;
using MineTra.Contracts;
using DrameNix.Common.CallWell;
using DrameNix.Common.Concurrency;
using DrameNix.Common.Components.Core;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;

namespace C9CallTypes.Intercom.CallWell
{
	public class IntercomCallWellItem : CallWellItemBase
	{
		private readonly ICloudHubService _cloudHubService;
		private readonly ITaskFactory _taskFactory;

		public IntercomCallWellItem(ILogService logService, IConnection connection, AudioDeviceTarget device, ICloudHubService cloudHubService, ITaskFactory taskFactory, ISoftLoginService softLoginService)
			: base(logService, device)
		{
			_cloudHubService = cloudHubService;
			_taskFactory = taskFactory;

			Item = connection;
			Button = connection.Underlying as IIntercomViewModelBase;
			// A Super intercom button is ready at once; any other connection depends on its
			// underlying object's own call well readiness check.
			IsReady = (Button != null && Button.IntercomType == IntercomType.Super) || connection.Underlying.GetIsReadyForCallWell();
			SoftLoginService = softLoginService;
		}

		public override string ArIdentifier
		{
			get { return Item.ArIdentifier; }
		}

		protected override void QuickRelease()
		{
			(Item.Underlying as IUiButtonPressAware)?.ReleaseCommand.Execute(null);
		}

		public override void Initialise(ICallWellItem previousItem)
		{
		}

		public ISoftLoginService SoftLoginService { get; set; }

		public IConnection Item { get; }

		public IIntercomViewModelBase Button { get; }

		/// <summary>
		/// Call well items can be update multiple times I currently only use this update method to switch IsReady = true
		/// </summary>
		public override void UpdateIsReady(IConnectionUnderlying item)
		{
			// Readiness only ever turns on here, and only when this connection matches the
			// reference number of the updated item; an already ready item stays ready.
			if (IsReady == false && Item.Match(item.C9RefNum) != null) IsReady = true;
			// The cloud hub is told on every call, even when IsReady did not change.
			_cloudHubService.UpdateCallWell(this);
		}
	}
}
