using MineTra.Contracts;
using DrameNix.Common.CallWell;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Contracts;
using QuabeVia.Components.ButtonBoard.CloudHub.CallWells;
using QuabeVia.Components.DialBoard.Button;
using C9Logging.Contracts;

namespace QuabeVia.Components.CallWell
{
    /// <summary>
    /// Call well item for one ring-down line; readiness starts from the line's own state.
    /// </summary>
    public class RingDownCallWellItem : CallWellItemBase
    {
        private readonly ICloudHubService _cloudHubService;
        private readonly ITaskFactory _taskFactory;

        public RingDownCallWellItem(ILogService logService, IConnection connection, AudioDeviceTarget device, ICloudHubService cloudHubService, ITaskFactory taskFactory) : base(logService, device)
        {
            _cloudHubService = cloudHubService;
            _taskFactory = taskFactory;
            Item = connection;
            Button = connection.Underlying as RingDownViewModel;
            IsReady = connection.Underlying.GetIsReadyForCallWell();
        }

        public IConnection Item { get; }
        public RingDownViewModel Button { get; }

        protected override void QuickRelease()
        {
            Button.ReleaseCommand.Execute(null);
        }

        public override void Initialise(ICallWellItem previousItem)
        {
            //Not required at this time
        }

        public override ICloudHubCallWell GenerateCloudHubCallWell(ICloudHubService cloudHubService)
        {
            var cloudHubCallWellItem = new RingDownCloudHubCallWell(_logService, this, _cloudHubService, _taskFactory);
            cloudHubCallWellItem.Sync(cloudHubService);
            return cloudHubCallWellItem;
        }

        /// <summary>
        /// Readiness only moves from false to true here; it is never reset to false.
        /// </summary>
        public override void UpdateIsReady(IConnectionUnderlying item)
        {
            if (!IsReady)
            {
                // Once the line has a connection, release is offered, even before that connection
                // turns active.
                var matchingConnection = Item.Match(item.C9RefNum); // the first connection that makes this button ready
                if (matchingConnection != null)
                {
                    //release is now allowed when we have a connection (we dont have to wait till the respective connection is active), so set is ready accordingly
                    IsReady = true;
                }
            }

            // we want to force the refresh to always happen on a state change in order to ensure the button override functions are reacting
            _cloudHubService.UpdateCallWell(this);
        }
    }
}
