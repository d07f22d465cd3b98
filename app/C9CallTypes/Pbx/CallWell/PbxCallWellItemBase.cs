/*
 * Serves as the shared base for PBX call-well entries. It builds the set of commands the call well
 * binds to, and each command passes its call model argument to the matching IPbxManager operation.
 * Subclasses supply IsSameConnection, which the strategy uses to decide whether an existing item
 * can be reused, and their own quick release action.
 */
using Prism.Commands;
using System.Windows.Input;
using C9CallTypes.Pbx.Connection;
using C9CallTypes.Pbx.Contracts.Services.CallManager;
using C9CallTypes.Pbx.Services.PbxServices;
using C9CloudHub.Contracts.Services;
using C9Logging.Contracts;
using MineTra.Contracts;
using DrameNix.Common.CallWell;
using DrameNix.Common.DialPadState;

namespace C9CallTypes.Pbx.CallWell;

public abstract class PbxCallWellItemBase : CallWellItemBase
{
    private readonly ICloudHubService _cloudHubService;

    /// <summary>
    /// The strategy passes the exclusive-hold/conference connection first and the mute/unknown
    /// connection second; either one may be null.
    /// </summary>
    public abstract bool IsSameConnection(PbxConnection connectionOne, PbxConnection connectionTwo);

    protected PbxCallWellItemBase(ILogService logService, AudioDeviceTarget device, IPbxManager pbxManager, ICloudHubService cloudHubService) : base(logService, device)
    {
        _cloudHubService = cloudHubService;
        PbxManager = pbxManager;
        // The commands keep no state of their own; the call model arrives as the command parameter
        // on each execution.
        ReleaseCommand = new DelegateCommand<ICallModel>(callModel =>
        {
            PbxManager.ReleasePbx(callModel);
        });

        HoldCommand = new DelegateCommand<ICallModel>(cm =>
        {
            PbxManager.HoldPbx(cm);
        });

        ConferenceHoldCommand = new DelegateCommand<ICallModel>(callModel =>
        {
            PbxManager.ConferenceHoldPbx(callModel);
        });

        TransferHoldCommand = new DelegateCommand<ICallModel>(callModel =>
        {
            PbxManager.TransferHoldPbx(callModel);
        });

        CompleteConferenceCommand = new DelegateCommand<ICallModel>(cm =>
        {
            PbxManager.CompleteConference(cm);
        });

        CompleteTransferCommand = new DelegateCommand<ICallModel>(PbxManager.CompleteTransfer);

        ToggleMuteCommand = new DelegateCommand<ICallModel>(PbxManager.ToggleMute);

        ResumeCommand = new DelegateCommand<ICallModel>(cm =>
        {
            PbxManager.ResumePbx(cm);
        });
    }

    public ICommand ReleaseCommand { get; }

    public ICommand HoldCommand { get; }

    public ICommand ConferenceHoldCommand { get; }

    public ICommand TransferHoldCommand { get; }

    public ICommand CompleteConferenceCommand { get; }

    public ICommand CompleteTransferCommand { get; }

    public ICommand ToggleMuteCommand { get; }

    public ICommand ResumeCommand { get; }

    public IPbxManager PbxManager { get; }

    /// <summary>
    /// This is empty, so nothing is carried over from the item this one replaces.
    /// </summary>
    public override void Initialise(ICallWellItem previousItem)
    {
    }

    /// <summary>
    /// Readiness only moves from false to true here, and the cloud hub is told about this item only
    /// on that change, so repeated calls send a single update.
    /// </summary>
    public override void UpdateIsReady(IConnectionUnderlying item)
    {
        if (IsReady == false && item.GetIsReadyForCallWell())
        {
            IsReady = true;

            _cloudHubService.UpdateCallWell(this);
        }
    }
}
