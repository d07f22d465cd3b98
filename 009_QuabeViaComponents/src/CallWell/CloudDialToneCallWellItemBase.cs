/*
 * Gives cloud dial tone call-well items a shared set of UI commands and a readiness latch. Each
 * command forwards a call appearance to the CDT manager, tagged as coming from the UI. Subclasses
 * supply the connection-matching rule that the strategy uses to decide whether an existing item
 * can be kept. Release is the only command that takes a connection rather than an appearance: it
 * unwraps the underlying appearance and sends a release request through the manager's button
 * store.
 */
using MineTra.Contracts;
using DrameNix.Common.CallWell;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Contracts;
using QuabeVia.Components.Cdt;
using QuabeVia.Components.DialBoard.ConnectionStrategy;
using Prism.Commands;
using System.Windows.Input;
using C9Logging.Contracts;

namespace QuabeVia.Components.CallWell
{
    public abstract class CloudDialToneCallWellItemBase : CallWellItemBase
    {
        /// <summary>
        /// Decides whether this item still represents the given held and current pair. The strategy
        /// returns the existing item unchanged when this is true. Either argument may be null.
        /// </summary>
        public abstract bool IsSameConnection(CloudDialToneConnection connectionOne, CloudDialToneConnection connectionTwo);

        protected CloudDialToneCallWellItemBase(ILogService logService,
                                                AudioDeviceTarget device,
                                                ICdtManager cdtManager) : base(logService, device)
        {
            CdtManager = cdtManager;
            // Release takes an IConnection rather than an appearance, so the Release method
            // unwraps the underlying model itself.
            ReleaseCommand = new DelegateCommand<IConnection>(Release);
            HoldCommand = new DelegateCommand<ICdtExtensionAppearanceModel>((appearance) => CdtManager.HoldCall(appearance, InvokeSource));
            ToggleMuteCommand = new DelegateCommand<ICdtExtensionAppearanceModel>((appearance) => CdtManager.ToggleMute(appearance));
            ResumeCommand = new DelegateCommand<ICdtExtensionAppearanceModel>((appearance) => CdtManager.InvokeLineAppearance(appearance, InvokeSource, CloudDialToneInvokeMode.Active));
            ConferenceHoldCommand = new DelegateCommand<ICdtExtensionAppearanceModel>((appearance) => CdtManager.ConferenceHold(appearance, InvokeSource, false));
            CompleteConferenceCommand = new DelegateCommand<ICdtExtensionAppearanceModel>((appearance) => CdtManager.CompleteConference(appearance, InvokeSource));
            CompleteUnsupervisedConferenceCommand = new DelegateCommand<ICdtExtensionAppearanceModel>((appearance) => CdtManager.CompleteUnsupervisedConference(appearance, InvokeSource));
            CompleteTransferCommand = new DelegateCommand<ICdtExtensionAppearanceModel>((appearance) => CdtManager.CompleteTransfer(appearance, InvokeSource));
            TransferHoldCommand = new DelegateCommand<ICdtExtensionAppearanceModel>((appearance) => CdtManager.TransferHold(appearance, InvokeSource, false));
        }

        public override void Initialise(ICallWellItem previousItem)
        {
            //no-op
        }

        public override void UpdateIsReady(IConnectionUnderlying item)
        {
            // Readiness only moves from false to true here; a later item that is not ready does
            // not reset it.
            if (!IsReady && item.GetIsReadyForCallWell())
            {
                IsReady = true;
            }
        }

        /// <summary>
        /// Every command and release request built in this class carries the UI source.
        /// </summary>
        protected InvokeSource InvokeSource =>
            InvokeSource.UI;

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

        protected virtual void Release(IConnection connection)
        {
            // Nothing is sent when the underlying object is not a CDT appearance.
            if (connection.Underlying is ICdtExtensionAppearanceModel model)
            {
                // Unlike the other commands, release goes through the button store's
                // connection-strategy path. It sends a CdtActionRequest in Release mode with a
                // null third argument.
                CdtManager.ButtonStore.OnConnectionStrategyInvoke<CloudDialToneConnection, CdtActionResult>(new CdtActionRequest(model, CloudDialToneInvokeMode.Release, null, InvokeSource));
            }
        }
    }
}
