/*
 * Placeholder call-well item for a device with no call. IsReady is set false and this class never
 * changes it. Quick release and initialise do nothing, and GenerateCloudHubCallWell returns the
 * one blank cloud-hub well built in the constructor.
 */
using MineTra.Contracts;
using DrameNix.Common.CallWell;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Contracts;
using QuabeVia.Components.ButtonBoard.CloudHub.CallWells;
using C9Logging.Contracts;

namespace QuabeVia.Components.CallWell
{
    public class StaticWellItem : CallWellItemBase
    {
        private readonly ICloudHubCallWell _cloudHubCallWellItem;

        public StaticWellItem(ILogService logService, AudioDeviceTarget device, ICloudHubService cloudHubService, ITaskFactory taskFactory) : base(logService, device)
        {
            IsReady = false;
            // The blank well is created once and returned by every GenerateCloudHubCallWell call,
            // so every caller receives the same instance.
            _cloudHubCallWellItem = new BlankCloudHubCallWell(logService, this, taskFactory);
            CloudHubService = cloudHubService;
            QuickReleaseToolTip = null;
        }

        public ICloudHubService CloudHubService { get; }

        protected override void QuickRelease()
        {
            //Not required at this time
        }

        public override void Initialise(ICallWellItem previousItem)
        {
            //Not required at this time
        }

        public override ICloudHubCallWell GenerateCloudHubCallWell(ICloudHubService cloudHubService)
        {
            return _cloudHubCallWellItem;
        }

        public override void UpdateIsReady(IConnectionUnderlying item)
        {
            // This logic is not required as IsReady will always be false and this is not updated
        }
    }
}
