using C9CloudHub.Contracts.Elements;
using C9CloudHub.Contracts.Elements.CallWells;
using C9CloudHub.Contracts.Services;
using C9Logging.Contracts;
using MineTra.Contracts;
using DrameNix.Common.CallWell;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;

namespace C9CloudHub.Elements.CallWells
{
    public class StaticWellItem : CallWellItemBase
    {
        public ICloudHubCallWell CloudHubCallWellItem { get; }

        public ICloudHubService CloudHubService { get; }

        /// <summary>
        /// Stands for an empty call well on one audio device target. It is never ready, has no
        /// quick-release tooltip and wraps itself in a BlankCloudHubCallWell. Its quick release,
        /// initialise and readiness update do nothing, so its state never changes after
        /// construction.
        /// </summary>
        public StaticWellItem(
            ILogService logService,
            AudioDeviceTarget device,
            ICloudHubService cloudHubService,
            ITaskFactory taskFactory) : base(logService, device)
        {
            IsReady = false;
            // Passes this item to the blank CloudHub call well, so the two refer to each other
            // from the start.
            CloudHubCallWellItem = new BlankCloudHubCallWell(logService, this, taskFactory);
            CloudHubService = cloudHubService;
            QuickReleaseToolTip = null;
        }

        protected override void QuickRelease()
        {
        }

        public override string ArIdentifier
        {
            get { return "Blank"; }
        }

        public override void Initialise(ICallWellItem previousItem)
        {
        }

        public override void UpdateIsReady(IConnectionUnderlying item)
        {
        }
    }
}
