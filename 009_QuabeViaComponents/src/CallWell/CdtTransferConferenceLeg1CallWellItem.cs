/*
 * Call well item for the first leg of a cloud dial tone transfer or conference when only that leg
 * is present. A null or non cloud dial tone connection is tolerated: it logs a warning and uses
 * the Unknown invoke mode. The item counts as a conference when the connection's invoke mode is
 * live interrupt or supervised multi-user conference. Quick release resumes the leg 1 call.
 */
using MineTra.Contracts;
using DrameNix.Common.CallWell;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Contracts;
using QuabeVia.Components.ButtonBoard.CloudHub.CallWells;
using QuabeVia.Components.Cdt;
using C9Logging.Contracts;
using Loggers = C9Logging.Contracts.Loggers;

namespace QuabeVia.Components.CallWell
{
    public class CdtTransferConferenceLeg1CallWellItem : CloudDialToneCallWellItemBase
    {
        private ICallWellItem _content;
        private readonly ITaskFactory _taskFactory;

        public IConnection Leg1Connection { get; set; }

        public CdtTransferConferenceLeg1CallWellItem(ILogService logService, IConnection leg1Connection, AudioDeviceTarget device, ICdtManager cdtManager, ITaskFactory taskFactory) : base(logService, device, cdtManager)
        {
            Leg1Connection = leg1Connection;
            _taskFactory = taskFactory;
            // Null when the connection is null or wraps something other than a
            // CdtExtensionAppearanceModel; QuickRelease then passes null to ResumeCommand.
            Leg1Call = leg1Connection?.Underlying as CdtExtensionAppearanceModel;

            if (leg1Connection is CloudDialToneConnection cloudDialToneConn)
            {
                Leg1InvokeMode = cloudDialToneConn.InvokeMode;
            }
            else
            {
                _logService.Warn(string.Format("{0} is null but a value is expected. {1} will be set to {2}", nameof(leg1Connection), nameof(Leg1InvokeMode), CloudDialToneInvokeMode.Unknown));
                Leg1InvokeMode = CloudDialToneInvokeMode.Unknown;
            }

            
            var state = Leg1Connection as CloudDialToneConnection;
            // Unlike the two-leg item, the conference flag here comes from the invoke mode, not
            // from the call's hold state. With the Unknown mode it is false.
            IsConference = state != null && (state.InvokeMode == CloudDialToneInvokeMode.LiveInterrupt  || state.InvokeMode == CloudDialToneInvokeMode.SupervisedMultiUserConference);
            IsReady = true;
            QuickReleaseToolTip = "Resume exclusive hold";
        }
        
        public CloudDialToneInvokeMode Leg1InvokeMode { get; }
        
        public bool IsConference { get; }
        
        public CdtExtensionAppearanceModel Leg1Call { get; }
 
        public override bool IsSameConnection(CloudDialToneConnection connectionOne, CloudDialToneConnection connectionTwo)
        {
            // Matches only a single-leg pair: leg 1 as one argument and null as the other, in
            // either position.
            return Leg1Connection == connectionOne && connectionTwo == null || 
                   Leg1Connection == connectionTwo && connectionOne == null;
        }
        
        protected override void QuickRelease()
        {
            ResumeCommand.Execute(Leg1Call);
        }

        public override ICloudHubCallWell GenerateCloudHubCallWell(ICloudHubService cloudHubService)
        {
            var cloudHubCallWell = new CloudDialToneCloudHubTransferConferenceLeg1CallWell(_logService, this, _taskFactory);
            cloudHubCallWell.Sync(cloudHubService);
            return cloudHubCallWell;

        }
     }
}
