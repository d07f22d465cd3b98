/*
 * Call-well item for one PBX connection on an audio device. The constructor takes the displayed
 * call from the connection's underlying object and decides readiness from the invoke mode. The
 * base class supplies the call commands that QuickRelease uses. GenerateCloudHubCallWell syncs a
 * new PBX cloud-hub call well and then republishes this item.
 */
namespace QuabeVia.Components.CallWell
{
    using MineTra.Contracts;
    using DalbeDex.Common.Components.CallManager;
    using DrameNix.Common.CallWell;
    using DrameNix.Common.Concurrency;
    using DrameNix.Common.DialPadState;
    using DrameNix.Common.DialPadState.CallConnections;
    using DrameNix.Common.DialPadState.CloudHub;
    using DrameNix.Contracts;
    using QuabeVia.Components.ButtonBoard.CloudHub.CallWells;
    using QuabeVia.Components.Pbx;
    using C9Logging.Contracts;

    public class PbxCallWellItem : PbxCallWellItemBase
    {
        private readonly ITaskFactory _taskFactory;
        private readonly IConnection _pbxConnection;

        public PbxCallWellItem(ILogService logService, IConnection pbxConnection, AudioDeviceTarget device, IPbxManager pbxManager, ITaskFactory taskFactory)
            : base(logService, device, pbxManager)
        {
            this._pbxConnection = pbxConnection;
            this._taskFactory = taskFactory;
            // Null when there is no connection or its underlying object isn't a call model.
            this.DisplayedCall = pbxConnection?.Underlying as ICallModel;

            var pbxConnection1 = this._pbxConnection as PbxConnection;

            // A connection that isn't a PbxConnection reports Bridged, yet its readiness is still
            // decided by the call below, not by this default.
            this.InvokeMode = pbxConnection1?.InvokeMode ?? PbxInvokeMode.Bridged;

            // A bridged PbxConnection is ready at once; otherwise readiness comes from the call,
            // and is false when there is no call.
            if (pbxConnection1 != null && pbxConnection1.InvokeMode == PbxInvokeMode.Bridged)
            {
                this.IsReady = true;
            }
            else
            {
                this.IsReady = this.DisplayedCall?.GetIsReadyForCallWell() ?? false;
            }

        }

        public PbxInvokeMode InvokeMode { get; }

        public ICallModel DisplayedCall { get; }

        public IConnection UnderlyingConnection => this._pbxConnection;

        public override bool IsSameConnection(PbxConnection connectionOne, PbxConnection connectionTwo)
        {
            // True only when exactly one argument is set and it is this item's connection.
            // Example: (mine, null) is true, while (mine, mine) and (mine, other) are false.
            return (this._pbxConnection == connectionOne && connectionTwo == null) || (this._pbxConnection == connectionTwo && connectionOne == null);
        }
        protected override void QuickRelease()
        {
            // Releases the displayed call through the release command inherited from the base
            // class.
            this.ReleaseCommand.Execute(this.DisplayedCall);
        }
        public override ICloudHubCallWell GenerateCloudHubCallWell(ICloudHubService cloudHubService)
        {
            var callWell = new PbxCloudHubCallWell(this._logService, this, cloudHubService, this._taskFactory);
            callWell.Sync(cloudHubService);

            // Republishing after the sync pushes this item's current state to the cloud hub.
            cloudHubService.UpdateCallWell(this);
            return callWell;
        }
    }
}
