/*
 * Represents one ring-down connection as a call-well entry. It links back to the RingDownViewModel
 * behind it, so that quick release runs that button's release command. Readiness starts from the
 * underlying item and is raised once a matching item is reported. Every readiness update is pushed
 * to the cloud hub.
 */
using C9CallTypes.RingDown.Contracts;
using C9CloudHub.Contracts.Services;
using C9Logging.Contracts;
using DrameNix.Common.CallWell;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;


namespace C9CallTypes.RingDown.CallWell
{
    public class RingDownCallWellItem : CallWellItemBase
    {
        private readonly ICloudHubService _cloudHubService;
        private readonly ITaskFactory _taskFactory;

        public RingDownCallWellItem(ILogService logService, IConnection connection,
            MineTra.Contracts.AudioDeviceTarget device, ICloudHubService cloudHubService, ITaskFactory taskFactory) : base(logService, device)
        {
            _cloudHubService = cloudHubService;
            _taskFactory = taskFactory;
            Item = connection;
            // Button is null when the underlying item is not a RingDownViewModel. ArIdentifier and
            // QuickRelease both dereference it.
            Button = connection.Underlying as RingDownViewModel;
            IsReady = connection.Underlying.GetIsReadyForCallWell();
        }

        public IConnection Item { get; }
        public RingDownViewModel Button { get; }
        public override string ArIdentifier => Button.ArIdentifier;

        protected override void QuickRelease()
        {
            Button.ReleaseCommand.Execute(null);
        }

        public override void Initialise(ICallWellItem previousItem)
        {

        }

        public override void UpdateIsReady(IConnectionUnderlying item)
        {
            // IsReady only moves from false to true here, and only when the reported item's
            // C9RefNum matches this connection. The cloud hub is updated on every call regardless.
            if (!IsReady && Item.Match(item.C9RefNum) != null)
                IsReady = true;

            _cloudHubService.UpdateCallWell(this);
        }
    }
}
