/*
 * Shows a dynamic intercom request on a CloudHub call well, where the only action is releasing the
 * request. Sync copies readiness, label and content from the request and auto-answer from the
 * item, and returns StateChanged when any of them differed. Left and right presses and volume keys
 * are ignored, all three page navigators are blank, and IsMatched always returns false. As a
 * result, no dial pad item ever resolves to this well.
 */
using System;
using System.Runtime.CompilerServices;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Contracts;
using QuabeVia.Components.ButtonBoard.CloudHub.Navigators;
using QuabeVia.Components.CallWell;
using QuabeVia.Components.DialBoard.Button;
using C9CallTypes.Intercom.Contracts.Services;
using C9Logging.Contracts;

namespace QuabeVia.Components.ButtonBoard.CloudHub.CallWells
{
	public class IntercomRequestCloudHubCallWell : CloudHubCallWellBase<IntercomRequestCallWellItem>
	{
		private readonly IDynamicIntercomService _dynamicIntercomService;
		/// <summary>
		/// Starts false, so the first Sync touches Info3 only when the request auto-answers;
		/// otherwise Info3 keeps its earlier value.
		/// </summary>
		private bool _autoAnswer;

		public IntercomRequestCloudHubCallWell(ILogService logService, IntercomRequestCallWellItem callWellItem, IDynamicIntercomService dynamicIntercomService, ICloudHubService cloudHubService, ITaskFactory taskFactory) : base(logService, callWellItem, taskFactory)
		{
			_dynamicIntercomService = dynamicIntercomService;
			// Info2 is cleared once here, and Sync never changes it afterwards.
			Info2 = string.Empty;
		}

		public override CloudHubCallWellSyncResult Sync(ICloudHubService cloudHubService)
		{
			var syncResult = CloudHubCallWellSyncResult.None;

			if (IsReady != Underlying.IsReady)
			{
				IsReady = Underlying.IsReady;
				syncResult |= CloudHubCallWellSyncResult.StateChanged;
			}
			
			if (Label != Underlying.Request.ButtonLabel)
			{
				Label = Underlying.Request.ButtonLabel;
				syncResult |= CloudHubCallWellSyncResult.StateChanged;
			}

			if (Info1 != Underlying.Request.ButtonContentString)
			{
				Info1 = Underlying.Request.ButtonContentString;
				syncResult |= CloudHubCallWellSyncResult.StateChanged;
			}

			if (_autoAnswer != Underlying.AutoAnswer)
			{
				_autoAnswer = Underlying.AutoAnswer;
				// Info3 holds the literal "AUTO" while auto-answer is on and is blank otherwise.
				Info3 = _autoAnswer ? "AUTO" : string.Empty;
				syncResult |= CloudHubCallWellSyncResult.StateChanged;
			}

			return syncResult;
		}

		public override void CloudHubLeftCallWellPress(ICloudHubService cloudHubService, bool isPressed)
		{
			// left button doesn't matter
		}

		public override void CloudHubRightCallWellPress(ICloudHubService cloudHubService, bool isPressed)
		{
			// right button doesn't matter
		}

		protected override int VolumeStep => 3;

		public override void ReleaseButtonPress(ICloudHubService cloudHubService)
		{
			// The release command runs on the dispatcher with the request as its parameter, and no
			// KPI entry is logged for this key.
			cloudHubService.DispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
			{
				_dynamicIntercomService.ReleaseCommand.Execute(Underlying.Request);
			}));
		}

		public override bool IsMatched(IDialPadItem item)
		{
			// match will never happen in this kind of call well type
			return false;
		}

		public override ICloudHubPageNavigators GenerateNavigators()
		{
			// Blank navigators in all three slots mean the well offers no device, conference or
			// transfer pages.
			return new CloudHubPageNavigators(CloudHubBlankNavigator.Instance, CloudHubBlankNavigator.Instance, CloudHubBlankNavigator.Instance);
		}

		/// <summary>
		/// A constant 0, together with a SetVolume that drops its value, means volume keys change
		/// nothing.
		/// </summary>
		protected override int GetVolume(ICloudHubService cloudHubService)
		{
			// volume is not controllable on dynamic intercom
			return 0;
		}

		protected override void SetVolume(ICloudHubService cloudHubService, int volume, bool increasing)
		{
			// volume is not controllable on dynamic intercom
		}

		protected override int MaxVolume => 30;
	}
}
