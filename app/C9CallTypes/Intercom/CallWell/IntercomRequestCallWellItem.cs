/*
 * Call-well item for a SIP dynamic intercom request. It is ready as soon as it is built and
 * ignores later readiness updates. It reads the auto-answer preference once, when constructed. A
 * quick release sends the request to the dynamic intercom service's release command.
 */
using C9CallTypes.Intercom.Connection;
using C9CallTypes.Intercom.Contracts.Services;
using C9CallTypes.Intercom.Services;
using C9CloudHub.Contracts.Services;
using C9Logging.Contracts;
using MineTra.Contracts;
using DrameNix.Common.CallWell;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.Models;


namespace C9CallTypes.Intercom.CallWell
{
    public class IntercomRequestCallWellItem : CallWellItemBase
    {
        private readonly ICloudHubService _cloudHubService;
        private readonly ITaskFactory _taskFactory;

        public SipIntercomCallInfo Request { get; }

        public IDynamicIntercomService DynamicIntercomService { get; }
        
        public IntercomRequestCallWellItem(ILogService logService, IConnection connection, AudioDeviceTarget device,
            ICloudHubService cloudHubService, ITaskFactory taskFactory, IDynamicIntercomService dynamicIntercomService) : base(logService, device)
        {
            IsReady = true;
            // The as-cast yields null for other call types; the strategy creates this item only
            // when Underlying is SipIntercomCallInfo.
            Request = connection.Underlying as SipIntercomCallInfo;
            _cloudHubService = cloudHubService;
            _taskFactory = taskFactory;
            DynamicIntercomService = dynamicIntercomService;
            // Read once here, so a later preference change does not affect an item already shown.
            AutoAnswer = dynamicIntercomService.UserPreferenceCacheService.General.SipDynamicIcmAutoAnswer;
        }

        /// <summary>
        /// The activity record is keyed by the request's C9RefNum.
        /// </summary>
        public override string ArIdentifier => Request.C9RefNum;

        /// <summary>
        /// Left empty so IsReady stays true, as set in the constructor, for the whole life of the
        /// item.
        /// </summary>
        public override void UpdateIsReady(IConnectionUnderlying item)
        {
        }

        protected override void QuickRelease()
        {
            DynamicIntercomService.ReleaseCommand.Execute(Request);
        }

        public override void Initialise(ICallWellItem previousItem)
        {
        }

        public bool AutoAnswer { get; }
    }
}
