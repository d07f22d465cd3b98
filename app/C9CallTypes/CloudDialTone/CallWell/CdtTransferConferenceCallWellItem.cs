/*
 * Presents a transfer or conference in progress as one call-well entry built from two connections:
 * leg 1, which the strategy passes as the held connection, and leg 2, the other party. The
 * constructor reads both legs' appearance models and invoke modes. It derives IsConference from
 * leg 1's state and IsUnsupervised from the manager, then seeds Volume from the legs. Volume
 * changes are forwarded to leg 2 only, and quick release resumes leg 1 in exclusive mode through
 * the inherited ResumeCommand.
 */
using C9CallTypes.CloudDialTone.Connection;
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Contracts.Connection;
using C9CallTypes.CloudDialTone.Contracts.Services;
using C9Logging.Contracts;
using MineTra.Contracts;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;

namespace C9CallTypes.CloudDialTone.CallWell
{
    public class CdtTransferConferenceCallWellItem : CloudDialToneCallWellItemBase
    {
        private readonly IConnection _leg1Connection;
        private readonly IConnection _leg2Connection;
        private readonly ITaskFactory _taskFactory;
        private int _volume;

        public CdtTransferConferenceCallWellItem(
            ILogService logService,
            IConnection leg1Connection,
            IConnection leg2Connection,
            AudioDeviceTarget device,
            ICdtManager cdtManager,
            ITaskFactory taskFactory) : base(logService, device, cdtManager)
        {
            _taskFactory = taskFactory;
            _leg1Connection = leg1Connection;
            _leg2Connection = leg2Connection;
            Leg1Call = leg1Connection.Underlying as ICdtExtensionAppearanceModel;
            Leg2Call = leg2Connection.Underlying as ICdtExtensionAppearanceModel;

            // Both are direct casts, so both connections must be CloudDialToneConnection
            // instances, because IConnection alone does not expose InvokeMode.
            Leg1InvokeMode = ((CloudDialToneConnection) leg1Connection).InvokeMode;
            Leg2InvokeMode = ((CloudDialToneConnection)leg2Connection).InvokeMode;

            // True only when leg 1's appearance model is non-null and its state reports
            // IsIConferenceHold; a null Leg1Call gives false.
            IsConference = Leg1Call is { State.IsIConferenceHold: true };
            IsUnsupervised = cdtManager.UseUnsupervisedConference;

            // Volume comes from leg 2 if it implements IVolumeControl, else from leg 1, else it is
            // 100. Assigning through the setter means, for example, that a leg 2 volume of 70
            // changes _volume from 0 to 70 and is written back to leg 2; a volume read from leg 1
            // is not written to leg 1.
            Volume = Leg2Call as IVolumeControl != null ? ((IVolumeControl)Leg2Call!).GetVolume() : (Leg1Call as IVolumeControl != null ? ((IVolumeControl)Leg1Call!).GetVolume() : 100);
            IsReady = true;
            QuickReleaseToolTip = "Resume exclusive hold";
        }

        public CloudDialToneInvokeMode Leg2InvokeMode { get; }

        public CloudDialToneInvokeMode Leg1InvokeMode { get; }

        public IConnection LegOneConnection => _leg1Connection;

        public IConnection LegTwoConnection => _leg2Connection;

        /// <summary>
        /// Prefers leg 2's identifier, falls back to leg 1's, and returns the literal "Leg1IsNull"
        /// when both connections are null.
        /// </summary>
        public override string ArIdentifier => _leg2Connection != null ? _leg2Connection.ArIdentifier : _leg1Connection?.ArIdentifier ?? "Leg1IsNull";
        public int Volume
        {
            get => _volume;
            set
            {
                // Leg 2 receives the value only when SetProperty reports a change and leg 2
                // implements IVolumeControl.
                if (SetProperty(ref _volume, value) && Leg2Call is IVolumeControl leg2Volume)
                {
                    leg2Volume.SetVolume(value);
                }
            }
        }

        public bool IsConference { get; }

        public bool IsUnsupervised { get; }
        public ICdtExtensionAppearanceModel? Leg1Call { get; }
        public ICdtExtensionAppearanceModel? Leg2Call { get; }
        public override bool IsSameConnection(CloudDialToneConnection connectionOne, CloudDialToneConnection connectionTwo)
        {
            // Matches the same pair in either order, so the strategy's (held, live) call finds
            // this item whichever leg it passes first.
            return (_leg1Connection == connectionOne && _leg2Connection == connectionTwo) || (_leg1Connection == connectionTwo && _leg2Connection == connectionOne);
        }

        protected override void QuickRelease()
        {
            // Reads the connection's current underlying model rather than the Leg1Call captured at
            // construction.
            ResumeCommand.Execute(_leg1Connection?.Underlying as ICdtExtensionAppearanceModel);
        }
    }
}
