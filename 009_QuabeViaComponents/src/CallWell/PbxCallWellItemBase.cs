/*
 * Shared base for PBX call-well items. It exposes one command per call action, and each command
 * takes the call model as its parameter and forwards it to the PBX manager. Readiness is a one-way
 * switch that notifies the manager's cloud hub when it flips. Subclasses supply connection
 * matching through IsSameConnection.
 */
namespace QuabeVia.Components.CallWell
{
    using System.Windows.Input;
    using MineTra.Contracts;
    using DalbeDex.Common.Components.CallManager;
    using DrameNix.Common.CallWell;
    using DrameNix.Common.DialPadState;
    using DrameNix.Common.DialPadState.CallConnections;
    using QuabeVia.Components.Pbx;
    using Prism.Commands;
    using DrameNix.Contracts;
    using C9Logging.Contracts;

    public abstract class PbxCallWellItemBase : CallWellItemBase
    {

        public ICommand ReleaseCommand { get; }
        public ICommand HoldCommand { get; }
        public ICommand ConferenceHoldCommand { get; }
        public ICommand TransferHoldCommand { get; }
        public ICommand CompleteConferenceCommand { get; }
        public ICommand CompleteTransferCommand { get; }
        public ICommand ToggleMuteCommand { get; }
        public ICommand ResumeCommand { get; }
        public IPbxManager PbxManager { get; }

        public abstract bool IsSameConnection(PbxConnection connectionOne, PbxConnection connectionTwo);

        protected PbxCallWellItemBase(ILogService logService, AudioDeviceTarget device, IPbxManager pbxManager)
            : base(logService, device)
        {
            // Must be assigned before the commands are built: the method-group commands below bind
            // to this manager instance at creation, whereas the lambdas read the property each
            // time they run.
            this.PbxManager = pbxManager;

            // Each lambda command marks its request as coming from the call well through
            // InvokeSource.Call.
            this.ReleaseCommand = new DelegateCommand<ICallModel>((callModel) => this.PbxManager.ReleasePbx(callModel, InvokeSource.Call));

            this.HoldCommand = new DelegateCommand<ICallModel>((cm) => this.PbxManager.HoldPbx(cm, InvokeSource.Call));

            // Conference hold and transfer hold both pass false as the manager's last argument.
            this.ConferenceHoldCommand = new DelegateCommand<ICallModel>((callModel) => this.PbxManager.ConferenceHoldPbx(callModel, InvokeSource.Call, false));

            this.TransferHoldCommand = new DelegateCommand<ICallModel>((callModel) => this.PbxManager.TransferHoldPbx(callModel, InvokeSource.Call, false));

            this.CompleteConferenceCommand = new DelegateCommand<ICallModel>((cm) => this.PbxManager.CompleteConference(cm, InvokeSource.Call));

            // These method-group commands pass the manager only the call model, with no invoke
            // source.
            this.CompleteTransferCommand = new DelegateCommand<ICallModel>(this.PbxManager.CompleteTransfer);

            this.ToggleMuteCommand = new DelegateCommand<ICallModel>(this.PbxManager.ToggleMute);

            this.ResumeCommand = new DelegateCommand<ICallModel>((cm) => this.PbxManager.ResumePbx(cm, InvokeSource.Call));
        }

        public override void Initialise(ICallWellItem previousItem)
        {
        }

        public override void UpdateIsReady(IConnectionUnderlying item)
        {
            // Readiness only moves from false to true, and the cloud hub is told only when it
            // changes; later updates do nothing.
            if (this.IsReady == false)
            {
                if (item.GetIsReadyForCallWell())
                {
                    this.IsReady = true;
                    this.PbxManager.CloudHubService.UpdateCallWell(this);
                }
            }
        }
    }
}
