/*
 * Call-well item for a PBX call that has only its in-call leg, used when there is no held leg. It
 * records the leg's CallModel and invoke mode, marks itself as a conference when that mode is
 * Conference, and is ready at once. QuickRelease resumes the leg, and GenerateCloudHubCallWell
 * builds a synced cloud-hub view.
 */
using MineTra.Contracts;
using DalbeDex.Common.Components.CallManager;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Contracts;
using QuabeVia.Components.ButtonBoard.CloudHub.CallWells;
using QuabeVia.Components.Pbx;
using System.Windows;
using C9Logging.Contracts;

namespace QuabeVia.Components.CallWell
{
    public class PbxTransferConferenceLeg1CallWellItem : PbxCallWellItemBase
    {
        private readonly IConnection _leg1Connection;
        private readonly ITaskFactory _taskFactory;

        public PbxTransferConferenceLeg1CallWellItem(ILogService logService, IConnection leg1Connection, AudioDeviceTarget device, IPbxManager pbxManager,
            ITaskFactory taskFactory) : base(logService, device, pbxManager)
        {
            _leg1Connection = leg1Connection;
            _taskFactory = taskFactory;
            Leg1Call = leg1Connection?.Underlying as CallModel;
            PbxConnection pbxInCallConnection = leg1Connection as PbxConnection;
            Leg1InvokeMode = pbxInCallConnection.InvokeMode;
            // IsConference comes from the connection's invoke mode here, not from the call state
            // that the two-leg item checks.
            PbxConnection pbxHeldConnection = leg1Connection as PbxConnection;
            IsConference = pbxHeldConnection != null && pbxHeldConnection.InvokeMode == PbxInvokeMode.Conference;
            IsReady = true;
            QuickReleaseToolTip = "Resume exclusive hold";
        }

        public PbxInvokeMode Leg1InvokeMode { get; }
        public bool IsConference { get; }
        public CallModel Leg1Call { get; }

        public override bool IsSameConnection(PbxConnection connectionOne, PbxConnection connectionTwo)
        {
            // Matches only while one side is this leg and the other is null, so once a held leg
            // appears the strategy builds a new two-leg item.
            return (_leg1Connection == connectionOne && connectionTwo == null) 
                || (_leg1Connection == connectionTwo && connectionOne == null);
        }

        protected override void QuickRelease()
        {
            // this is considered the active leg
            ResumeCommand.Execute(Leg1Call);
        }

        public override ICloudHubCallWell GenerateCloudHubCallWell(ICloudHubService cloudHubService)
        {
            var cloudHubCallWellItem = new PbxCloudHubTransferConferenceLeg1CallWell(_logService, this, _taskFactory);
            cloudHubCallWellItem.Sync(cloudHubService);
            return cloudHubCallWellItem;
        }
    }
}
