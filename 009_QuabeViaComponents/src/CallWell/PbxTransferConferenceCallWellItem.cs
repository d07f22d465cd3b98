/*
 * Call-well item for a PBX transfer or conference with two legs: the in-call leg 1 and the held
 * leg 2. The constructor unwraps each connection's CallModel and PBX invoke mode, then derives
 * IsConference and a starting shared volume. After that, the Volume property writes every change
 * to both calls. IsSameConnection lets the strategy keep this item while the same pair stays
 * active. QuickRelease resumes leg 1, and GenerateCloudHubCallWell builds a synced cloud-hub view
 * of the item.
 */
using MineTra.Contracts;
using DalbeDex.Common.Components.CallManager;
using DalbeDex.Common.Models;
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
    public class PbxTransferConferenceCallWellItem : PbxCallWellItemBase
    {
        private readonly IConnection _leg1Connection;
        private readonly IConnection _leg2Connection;
        private readonly ITaskFactory _taskFactory;
        private int _volume;

        public PbxTransferConferenceCallWellItem(ILogService logService, IConnection leg1Connection, IConnection leg2Connection, AudioDeviceTarget device, IPbxManager pbxManager,
            ITaskFactory taskFactory) : base(logService, device, pbxManager)
        {
            _leg1Connection = leg1Connection;
            _leg2Connection = leg2Connection;
            _taskFactory = taskFactory;
            // When Underlying is not a CallModel, that leg's call is null and the volume and
            // conference logic skip it.
            Leg1Call = leg1Connection?.Underlying as CallModel;
            Leg2Call = leg2Connection?.Underlying as CallModel;

            // Both connections are expected to be PbxConnection instances, as PbxCallWellStrategy
            // supplies them; the invoke modes are read without a null check.
            PbxConnection pbxInCallConnection = leg1Connection as PbxConnection;
            PbxConnection pbxHeldConnection = leg2Connection as PbxConnection;
            Leg1InvokeMode = pbxInCallConnection.InvokeMode;
            Leg2InvokeMode = pbxHeldConnection.InvokeMode;

            IsConference = Leg1Call != null && Leg1Call.CallState == DrameNix.Common.Pbx.Models.CallUiStates.Conference;
            // Leg 2's volume wins when it is positive, then leg 1's, else 100; for example leg 2
            // at 0 and leg 1 at 60 gives 60, and assigning through the property also pushes that
            // value onto both calls.
            Volume = Leg2Call?.Volume > 0 ? Leg2Call.Volume : Leg1Call?.Volume > 0 ? Leg1Call.Volume : 100;
            IsReady = true;
            QuickReleaseToolTip = "Resume exclusive hold";
        }

        public PbxInvokeMode Leg2InvokeMode { get; }
        public PbxInvokeMode Leg1InvokeMode { get; }
        public IConnection Leg2Connection => _leg2Connection;
        public IConnection Leg1Connection => _leg1Connection;

        public int Volume
        {
            get => _volume;
            set
            {
                // The calls are only written when SetProperty reports a change, so setting the
                // same value again leaves them untouched.
                if (SetProperty(ref _volume, value))
                {
                    if (Leg2Call != null)
                    {
                        Leg2Call.Volume = value;
                    }
                    if (Leg1Call != null)
                    {
                        Leg1Call.Volume = value;
                    }
                }
            }
        }

        public bool IsConference { get; }
        public CallModel Leg1Call { get; }
        public CallModel Leg2Call { get; }

        public override bool IsSameConnection(PbxConnection connectionOne, PbxConnection connectionTwo)
        {
            // The pair matches in either order, so the item is reused no matter which connection
            // the caller passes as held.
            return (_leg1Connection == connectionOne && _leg2Connection == connectionTwo)
                   || (_leg1Connection == connectionTwo && _leg2Connection == connectionOne);
        }

        protected override void QuickRelease()
        {
            // this is considered the active leg
            ResumeCommand.Execute(Leg1Call);
        }

        public override ICloudHubCallWell GenerateCloudHubCallWell(ICloudHubService cloudHubService)
        {
            // A new cloud-hub well is built and synced each time this is called; the service is
            // handed to it as well as used for the initial Sync.
            var cloudHubCallWellItem = new PbxCloudHubTransferConferenceCallWell(_logService, this, cloudHubService, _taskFactory);
            cloudHubCallWellItem.Sync(cloudHubService);
            return cloudHubCallWellItem;
        }
    }
}
