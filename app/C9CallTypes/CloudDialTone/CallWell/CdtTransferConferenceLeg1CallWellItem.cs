/*
 * Represents the held leg of a transfer or conference when no second leg is attached, using one
 * connection that may be null. The constructor captures leg 1's appearance model and invoke mode,
 * falls back to None with a warning when the connection is null, and marks the item ready at once.
 * Quick release resumes leg 1 in exclusive mode.
 */
using C9CallTypes.CloudDialTone.Connection;
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Contracts.Connection;
using C9CallTypes.CloudDialTone.Contracts.Services;
using C9Logging.Contracts;
using MineTra.Contracts;
using DrameNix.Common.CallWell;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;

namespace C9CallTypes.CloudDialTone.CallWell
{
    public class CdtTransferConferenceLeg1CallWellItem : CloudDialToneCallWellItemBase
	{
		private ICallWellItem _content;
		private readonly ITaskFactory _taskFactory;

		public IConnection? Leg1Connection { get; set; }
		public CdtTransferConferenceLeg1CallWellItem(ILogService logService, ICloudDialToneConnection leg1Connection, AudioDeviceTarget device,
			ICdtManager cdtManager, ITaskFactory taskFactory) : base(logService, device, cdtManager)
		{
			Leg1Connection = leg1Connection;
			_taskFactory = taskFactory;

			// The null-conditional access lets a null connection yield a null Leg1Call instead of
			// throwing.
			Leg1Call = ((IConnection?)(leg1Connection))?.Underlying as ICdtExtensionAppearanceModel;

			if (leg1Connection != null)
			{
				Leg1InvokeMode = leg1Connection.InvokeMode;
			}
			else
			{
				_logService.Warn($"{nameof(leg1Connection)} is null but a value is expected. {nameof(Leg1InvokeMode)} will be set to {CloudDialToneInvokeMode.None}");
				Leg1InvokeMode = CloudDialToneInvokeMode.None;
			}


			// True for both ConferenceHoldRemote and TransferHoldRemote, and false when the
			// connection is null.
			IsConference = leg1Connection != null && (leg1Connection.InvokeMode == CloudDialToneInvokeMode.ConferenceHoldRemote || leg1Connection.InvokeMode == CloudDialToneInvokeMode.TransferHoldRemote);
			IsReady = true;

			QuickReleaseToolTip = "Resume exclusive hold";
		}

		/// <summary>
		/// Uses leg 1's C9RefNum, or the literal "Leg1IsNull" when there is no appearance model or
		/// it has no reference number.
		/// </summary>
		public override string ArIdentifier => Leg1Call?.C9RefNum ?? "Leg1IsNull";
        public CloudDialToneInvokeMode Leg1InvokeMode { get; }
        public bool IsConference { get; private set; }
        public ICdtExtensionAppearanceModel? Leg1Call { get; }
        public override bool IsSameConnection(CloudDialToneConnection connectionOne, CloudDialToneConnection connectionTwo)
		{
			// Matches when leg 1 is one argument and the other is null; && binds tighter than ||,
			// so each side is a complete pair test. A call with two non-null connections never
			// matches.
			return Leg1Connection == connectionOne && connectionTwo == null || Leg1Connection == connectionTwo && connectionOne == null;
		}

		protected override void QuickRelease()
		{
			ResumeCommand.Execute(Leg1Call);
		}
	}
}
