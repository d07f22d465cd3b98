/*
 * Call-well item for an incoming SIP intercom request. It is ready from construction and ignores
 * later readiness updates. It keeps the SIP call info as Request and reads the auto-answer
 * preference once. It releases through the dynamic intercom service and builds a request-specific
 * cloud-hub call well.
 */
namespace QuabeVia.Components.CallWell
{
    using MineTra.Contracts;
    using DrameNix.Common.CallWell;
    using DrameNix.Common.Concurrency;
    using DrameNix.Common.DialPadState;
    using DrameNix.Common.DialPadState.CallConnections;
    using DrameNix.Common.DialPadState.CloudHub;
    using DrameNix.Contracts;
    using QuabeVia.Components.ButtonBoard.CloudHub.CallWells;
    using QuabeVia.Components.DialBoard.Button;
    using C9CallTypes.Intercom.Contracts.Services;
    using C9Logging.Contracts;

    public class IntercomRequestCallWellItem : CallWellItemBase
    {
        private readonly ICloudHubService _cloudHubService;
        private readonly ITaskFactory _taskFactory;

        public SipIntercomCallInfo Request { get; }
        public IDynamicIntercomService DynamicIntercomService { get; }

        public IntercomRequestCallWellItem(ILogService logService, IConnection connection, AudioDeviceTarget device, ICloudHubService cloudHubService, ITaskFactory taskFactory, IDynamicIntercomService dynamicIntercomService)
            : base(logService, device)
        {
            this.IsReady = true;

            // Null if the underlying object isn't SIP call info; IntercomCallWellStrategy builds
            // this item only when it is.
            this.Request = connection.Underlying as SipIntercomCallInfo;
            this._cloudHubService = cloudHubService;
            this._taskFactory = taskFactory;
            this.DynamicIntercomService = dynamicIntercomService;
            // A snapshot taken at construction, so a later change to the preference doesn't affect
            // this item.
            this.AutoAnswer = dynamicIntercomService.UserPreferenceCacheService.General.SipDynamicIcmAutoAnswer;
        }

        public override void UpdateIsReady(IConnectionUnderlying item)
        {
            //set in constructor, stays true.
        }

        protected override void QuickRelease()
        {
            // The request itself is the command parameter, which tells the service which call to
            // release.
            this.DynamicIntercomService.ReleaseCommand.Execute(this.Request);
        }

        public override void Initialise(ICallWellItem previousItem)
        {
        }

        public override ICloudHubCallWell GenerateCloudHubCallWell(ICloudHubService cloudHubService)
        {
            // Built with the injected service but synced against the one passed in.
            var callWell = new IntercomRequestCloudHubCallWell(this._logService, this, this.DynamicIntercomService, this._cloudHubService, this._taskFactory);
            callWell.Sync(cloudHubService);
            return callWell;
        }

        public bool AutoAnswer { get; }
    }
}
