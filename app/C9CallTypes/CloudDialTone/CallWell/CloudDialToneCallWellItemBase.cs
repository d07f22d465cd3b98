/*
 * Supplies the shared base for cloud dial tone call-well items. Each user action is an ICommand
 * whose handler hands its parameter to ICdtManager, tagging it with InvokeSource.CallWell wherever
 * the manager takes a source. Subclasses provide IsSameConnection, which the strategy uses to
 * decide whether a regenerated set of connections can keep the existing item. Readiness only moves
 * from false to true through UpdateIsReady.
 */
using System.Windows.Input;
using C9Logging.Contracts;
using C9CallTypes.CloudDialTone.Connection;
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Contracts.Connection;
using C9CallTypes.CloudDialTone.Contracts.Services;
using MineTra.Contracts;
using DrameNix.Common.CallWell;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using Prism.Commands;
using Google.Protobuf;

namespace C9CallTypes.CloudDialTone.CallWell
{
	public abstract class CloudDialToneCallWellItemBase : CallWellItemBase
	{
		protected CloudDialToneCallWellItemBase(ILogService logService, AudioDeviceTarget device, ICdtManager cdtManager) 
			: base(logService, device)
		{
			CdtManager = cdtManager;
			// The release handler receives a call-well item, while every other command here
			// receives an appearance model to act on.
			ReleaseCommand = new DelegateCommand<ICallWellItem>(item =>
			{
				CdtManager.Release(item, InvokeSource);
			});

			HoldCommand = new DelegateCommand<ICdtExtensionAppearanceModel>(appearance =>
			{
				CdtManager.HoldCall(appearance, InvokeSource);
			});

			ToggleMuteCommand = new DelegateCommand<ICdtExtensionAppearanceModel>(appearance =>
			{
				// Mute is the only action passed without an invoke source.
				CdtManager.ToggleMute(appearance);
			});

			ResumeCommand = new DelegateCommand<ICdtExtensionAppearanceModel>(appearance =>
			{
				// Resume always requests Exclusive mode; the transfer items' QuickRelease uses it
				// to take leg 1 back.
				CdtManager.InvokeLineAppearance(appearance, InvokeSource, CloudDialToneInvokeMode.Exclusive);
			});

			ConferenceHoldCommand = new DelegateCommand<ICdtExtensionAppearanceModel>(appearance =>
			{
				CdtManager.ConferenceHold(appearance, InvokeSource);
			});

			CompleteConferenceCommand = new DelegateCommand<ICdtExtensionAppearanceModel>(appearance =>
			{
				CdtManager.CompleteConference(appearance, InvokeSource);
			});

			CompleteUnsupervisedConferenceCommand = new DelegateCommand<ICdtExtensionAppearanceModel>(appearance =>
			{
				CdtManager.CompleteUnsupervisedConference(appearance, InvokeSource);
			});

			CompleteTransferCommand = new DelegateCommand<ICdtExtensionAppearanceModel>(appearance =>
			{
				CdtManager.CompleteTransfer(appearance, InvokeSource);
			});

			TransferHoldCommand = new DelegateCommand<ICdtExtensionAppearanceModel>(appearance =>
			{
				CdtManager.TransferHold(appearance, InvokeSource);
			});
		}

		/// <summary>
		/// Called with (held connection, live connection), either of which may be null; returns
		/// true when this item already represents that pair.
		/// </summary>
		public abstract bool IsSameConnection(CloudDialToneConnection connectionOne, CloudDialToneConnection connectionTwo);

		/// <summary>
		/// No-op by default; subclasses override it to carry state over from the item being
		/// replaced.
		/// </summary>
		public override void Initialise(ICallWellItem? previousItem)
		{
		}

		public override void UpdateIsReady(IConnectionUnderlying? item)
		{
			// Once ready, the item stays ready: the check is skipped, and a not-ready result never
			// resets it.
			if (!IsReady)
			{
				if (item.GetIsReadyForCallWell())
				{
					IsReady = true;
				}
			}
		}

		protected InvokeSource InvokeSource => InvokeSource.CallWell;

		public ICommand ReleaseCommand { get; }
		public ICommand HoldCommand { get; }
		public ICommand ConferenceHoldCommand { get; }
		public ICommand TransferHoldCommand { get; }
		public ICommand CompleteConferenceCommand { get; }
		public ICommand CompleteUnsupervisedConferenceCommand { get; }

		public ICommand CompleteTransferCommand { get; }
		public ICommand ToggleMuteCommand { get; }
		public ICommand ResumeCommand { get; }
		public ICdtManager CdtManager { get; }
	}
}
