namespace QuabeVia.Components.CallWell
{
    using MineTra.Contracts;
    using DrameNix.Common.CallWell;
    using DrameNix.Common.Components.Core;
    using DrameNix.Common.Concurrency;
    using DrameNix.Common.DialPadState;
    using DrameNix.Common.DialPadState.CallConnections;
    using DrameNix.Common.DialPadState.CloudHub;
    using DrameNix.Common.DialPadState.Models;
    using DrameNix.Contracts;
    using QuabeVia.Components.ButtonBoard.CloudHub.CallWells;
    using C9Logging.Contracts;

    /// <summary>
    /// Call well slot for an intercom connection. It keeps the connection and, where the underlying
    /// object is an intercom view model, that view model as Button.
    /// </summary>
    public class IntercomCallWellItem : CallWellItemBase
    {
        private readonly ICloudHubService _cloudHubService;
        private readonly ITaskFactory _taskFactory;

        public IntercomCallWellItem(ILogService logService, IConnection connection, AudioDeviceTarget device, ICloudHubService cloudHubService, ITaskFactory taskFactory, ISoftLoginService softLoginService)
            : base(logService, device)
        {
            this._cloudHubService = cloudHubService;
            this._taskFactory = taskFactory;
            this.Item = connection;
            this.Button = connection.Underlying as IIntercomViewModelBase;

            // Dynamic intercoms are ready at once. Any other intercom is ready only when its
            // underlying object reports that it is ready.
            this.IsReady = this.Button?.IntercomType == IntercomType.Dynamic || connection.Underlying.GetIsReadyForCallWell();
            this.SoftLoginService = softLoginService;
        }

        /// <summary>
        /// Release goes to the underlying object's release command, and only when that object
        /// handles button presses.
        /// </summary>
        protected override void QuickRelease()
        {
            (this.Item.Underlying as IUiButtonPressAware)?.ReleaseCommand.Execute(null);
        }

        public override void Initialise(ICallWellItem previousItem)
        {
        }

        public override ICloudHubCallWell GenerateCloudHubCallWell(ICloudHubService cloudHubService)
        {
            var callWell = new IntercomCloudHubCallWell(this._logService, this, this._cloudHubService, this._taskFactory);
            callWell.Sync(cloudHubService);
            return callWell;
        }

        public ISoftLoginService SoftLoginService { get; set; }

        public IConnection Item { get; }

        public IIntercomViewModelBase Button { get; }

        /// <summary>
        /// Becomes ready once an update arrives whose reference number matches this connection. It
        /// never goes back to not ready, and the cloud hub is told on every call.
        /// </summary>
        public override void UpdateIsReady(IConnectionUnderlying item)
        {
            if (this.IsReady == false && this.Item.Match(item.C9RefNum) != null)
            {
                this.IsReady = true;
            }

            this._cloudHubService.UpdateCallWell(this);
        }
    }
}
