/*
 * Shows an intercom request on CloudHub. Sync mirrors readiness, the request's label and content
 * string, and the item's AutoAnswer flag (shown as "AUTO" in Info3), returning RefreshUi on any
 * change. The well offers no privacy, mute or volume, never matches a dial-pad item and uses blank
 * navigators for all three pages. Release is its one action: it is queued on the dispatcher and
 * sent to the dynamic intercom service's release command with the request as parameter.
 */
using C9CallTypes.Intercom;
using C9CallTypes.Intercom.CallWell;
using C9CallTypes.Intercom.Contracts;
using C9CallTypes.Intercom.Contracts.Services;
using C9Logging.Contracts;
using C9CloudHub.Contracts;
using static C9CloudHub.Contracts.CloudHubSettings;
using C9CloudHub.Contracts.Elements;
using C9CloudHub.Contracts.Elements.CallWells;
using C9CloudHub.Contracts.Elements.Pages;
using C9CloudHub.Contracts.Packets;
using C9CloudHub.Contracts.Services;
using C9CloudHub.Navigators;
using DrameNix.Common.CallWell;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;

namespace C9CloudHub.Elements.CallWells
{
	public class IntercomRequestCloudHubCallWell : CloudHubCallWellBase<IntercomRequestCallWellItem>
	{
        private readonly IDynamicIntercomService _dynamicIntercomService;

        /// <summary>
        /// Starts false, so Info3 is written only once AutoAnswer first becomes true. A request
        /// that never auto-answers leaves Info3 at its initial value.
        /// </summary>
        private bool _autoAnswer;

		public IntercomRequestCloudHubCallWell(
			ILogService logService,
			IntercomRequestCallWellItem callWellItem,
			IDynamicIntercomService dynamicIntercomService,
			ICloudHubService cloudHubService,
			ITaskFactory taskFactory)
			: base(
				logService,
				callWellItem,
				taskFactory)
		{
            _dynamicIntercomService = dynamicIntercomService;
            // Info2 is cleared once here; Sync never writes it.
            Info2 = string.Empty;
		}

        public override CloudHubCallWellSyncResult Sync(ICloudHubService cloudHubService)
        {
			CloudHubCallWellSyncResult result = 0;
            if (IsReady != Underlying.IsReady)
            {
                IsReady = Underlying.IsReady;
                result |= CloudHubCallWellSyncResult.RefreshUi;
            }

			if (Label != Underlying.Request.ButtonLabel)
			{
				Label = Underlying.Request.ButtonLabel;
				result |= CloudHubCallWellSyncResult.RefreshUi;
			}

			if (Info1 != Underlying.Request.ButtonContentString)
			{
				Info1 = Underlying.Request.ButtonContentString;
                result |= CloudHubCallWellSyncResult.RefreshUi;
            }

			if (_autoAnswer != Underlying.AutoAnswer)
			{
				_autoAnswer = Underlying.AutoAnswer;
				Info3 = _autoAnswer ? "AUTO" : string.Empty;
				result |= CloudHubCallWellSyncResult.RefreshUi;
			}

			return result;
        }

        public override void CloudHubLeftCallWellPress(ICloudHubService cloudHubService, bool isPressed)
        {
            // ICM Request do not have privacy.
        }

        public override void CloudHubRightCallWellPress(ICloudHubService cloudHubService, bool isPressed)
        {
            // ICM Request do not have mute.
        }

        protected override int VolumeStep => 3;

        public override void ReleaseButtonPress(ICloudHubService cloudHubService)
        {
            cloudHubService.DispatcherProvider.Dispatcher.BeginInvoke(() =>
            {
                // The request object is the command parameter, so the service is told which
                // request to release.
                _dynamicIntercomService.ReleaseCommand.Execute(Underlying.Request);
            });
        }

        public override bool IsMatched(IDialPadItem item)
        {
            // Always false, so a dial-pad selection never resolves to a request well.
            return false;
        }

        public override ICloudHubLed ToCloudHubLed(DeviceUsableMode mode, ICloudHubStorage storage)
        {
            // While the device is usable the LED is IBusy whatever the request's state; otherwise
            // it is Idle.
            var led = CloudHubSettings.CloudHubLeds[ConnectionStateKey.IBusy];

            if (mode != DeviceUsableMode.Usable)
            {
                led = CloudHubSettings.CloudHubLeds[ConnectionStateKey.Idle];
            }

            return led;
        }

        public override ICloudHubPageNavigators GenerateNavigators()
        {
            var active = CloudHubBlankNavigator.Instance;
            var conf = CloudHubBlankNavigator.Instance;
            var transfer = CloudHubBlankNavigator.Instance;
            return new CloudHubPageNavigators(active, conf, transfer);
        }

        protected override int GetVolume(ICloudHubService cloudHubService)
        {
            // Always reports 0, and SetVolume below discards its value, so volume keys change
            // nothing on the request.
            return 0;
        }

        protected override void SetVolume(ICloudHubService cloudHubService, int volume, bool increasing)
        {
        }

        protected override int MaxVolume => 30;
	}
}
