/*
 * Call well item for a cloud dial tone transfer or conference that joins two connections, leg 1
 * and leg 2. The constructor reads both extension appearance models and both invoke modes. It
 * treats the pair as a conference when leg 1 is in conference hold, and takes the initial volume
 * from leg 2, then leg 1, then 100. Quick release resumes leg 1. Releasing a leg that wraps a
 * pending request cancels that request instead of releasing a call.
 */
using MineTra.Contracts;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Contracts;
using QuabeVia.Components.ButtonBoard.CloudHub.CallWells;
using QuabeVia.Components.Cdt;
using C9Logging.Contracts;

namespace QuabeVia.Components.CallWell
{
    public class CdtTransferConferenceCallWellItem : CloudDialToneCallWellItemBase
    {
        private readonly IConnection _leg1Connection;
        private readonly IConnection _leg2Connection;
        private readonly ITaskFactory _taskFactory;
        private int _volume;
        
        public CdtTransferConferenceCallWellItem(ILogService logService, IConnection leg1Connection, IConnection leg2Connection, AudioDeviceTarget device, ICdtManager cdtManager, ITaskFactory taskFactory) : base(logService, device, cdtManager)
        {
            _taskFactory = taskFactory;
            _leg1Connection = leg1Connection;
            _leg2Connection = leg2Connection;

            Leg1Call = leg1Connection.Underlying as CdtExtensionAppearanceModel;
            Leg2Call = leg2Connection.Underlying as CdtExtensionAppearanceModel;

            // Both casts require each connection to be a CloudDialToneConnection; any other
            // connection type throws InvalidCastException here.
            Leg1InvokeMode = ((CloudDialToneConnection) leg1Connection).InvokeMode;
            Leg2InvokeMode = ((CloudDialToneConnection) leg2Connection).InvokeMode;
            
            IsConference = Leg1Call != null && Leg1Call.State.IsIConferenceHold;
            IsUnsupervised = cdtManager.UseUnsupervisedConference;
            // For example, with no leg 2 model and leg 1 reporting 60, Volume starts at 60; with
            // neither model present it starts at 100.
            Volume = Leg2Call?.GetVolume() ?? Leg1Call?.GetVolume() ?? 100;
            IsReady = true;
            QuickReleaseToolTip = "Resume exclusive hold";
        }

        public CloudDialToneInvokeMode Leg2InvokeMode { get; }

        public CloudDialToneInvokeMode Leg1InvokeMode { get; }

        public IConnection LegOneConnection => _leg1Connection;
        
        public IConnection LegTwoConnection => _leg2Connection;
        
        public int Volume
        {
            get => _volume;
            set
            {
                // Only leg 2 receives volume changes, and only when SetProperty reports that the
                // value changed; leg 1 keeps its own level.
                if (SetProperty(ref _volume, value, nameof(Volume)))
                {
                    if (Leg2Call != null)
                    {
                        Leg2Call.Volume = value;
                    }    
                }
            }
        }
        
        public bool IsConference { get; }
        public bool IsUnsupervised { get; }
        public CdtExtensionAppearanceModel Leg1Call { get; }
        public CdtExtensionAppearanceModel Leg2Call { get; }

        public override bool IsSameConnection(CloudDialToneConnection connectionOne, CloudDialToneConnection connectionTwo)
        {
            // The comparison does not depend on order, so either leg may be passed as either
            // argument.
            return (_leg1Connection == connectionOne && _leg2Connection == connectionTwo) || 
                   _leg1Connection == connectionTwo && _leg2Connection == connectionOne;
        }
        
        protected override void QuickRelease()
        {
            ResumeCommand.Execute(_leg1Connection.Underlying as CdtExtensionAppearanceModel);
        }

        public override ICloudHubCallWell GenerateCloudHubCallWell(ICloudHubService cloudHubService)
        {
            var cloudHubCallWell = new CloudDialToneCloudHubTransferConferenceCallWell(_logService, this, cloudHubService, _taskFactory);
            cloudHubCallWell.Sync(cloudHubService);
            return cloudHubCallWell;
        }

        protected override void Release(IConnection connection)
        {
            // A leg that wraps an ICdtRequest is cancelled by its RequestId through the manager's
            // button store. Every other leg goes through the base release.
            if (connection.Underlying is ICdtRequest request)
            {
                CdtManager.ButtonStore.CancelCloudDialToneAppearanceRequestCommand.Execute(request.RequestId);
            }
            else
            {
                base.Release(connection);
            }
            
            
        }
    }
}
