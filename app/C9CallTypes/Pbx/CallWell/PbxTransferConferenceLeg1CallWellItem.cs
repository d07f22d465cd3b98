/*
 * Represents a lone exclusive-hold or join-conference PBX connection in the call well, which acts
 * as the first leg before any second connection exists. The item is ready at once, and its quick
 * release resumes that leg through the PBX manager.
 */
using C9CallTypes.Pbx.Connection;
using C9CallTypes.Pbx.Contracts.Connection;
using C9CallTypes.Pbx.Services.CallManager;
using C9CallTypes.Pbx.Services.PbxServices;
using C9CloudHub.Contracts.Services;
using C9Logging.Contracts;
using MineTra.Contracts;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState.CallConnections;

namespace C9CallTypes.Pbx.CallWell;

public class PbxTransferConferenceLeg1CallWellItem : PbxCallWellItemBase
{
    private readonly IConnection _leg1Connection;
    private readonly ITaskFactory _taskFactory;

    public PbxTransferConferenceLeg1CallWellItem(ILogService logService, IConnection leg1Connection, AudioDeviceTarget device, IPbxManager pbxManager,
        ICloudHubService cloudHubService, ITaskFactory taskFactory) : base(logService, device, pbxManager, cloudHubService)
    {
        _leg1Connection = leg1Connection;
        _taskFactory = taskFactory;
        Leg1Call = leg1Connection?.Underlying as CallModel;

        var leg1 = leg1Connection as PbxConnection;

        // A null argument or a connection that is not a PbxConnection throws here.
        Leg1InvokeMode = leg1!.InvokeMode;

        var leg1Pbx = leg1Connection as PbxConnection;

        // Here the conference flag comes from the invoke mode, while the two-leg item reads it
        // from the call state.
        IsConference = leg1Pbx is {InvokeMode: PbxInvokeMode.JoinConference};

        IsReady = true;

        QuickReleaseToolTip = "Resume exclusive hold";
    }

    public PbxInvokeMode Leg1InvokeMode { get; }

    public bool IsConference { get; }

    public CallModel Leg1Call { get; }

    public override string ArIdentifier => _leg1Connection?.ArIdentifier ?? "Leg1IsNull";

    public override bool IsSameConnection(PbxConnection connectionOne, PbxConnection connectionTwo)
    {
        // This matches only when this leg is paired with a null, so once a second connection
        // appears the strategy builds a two-leg item instead.
        return (_leg1Connection == connectionOne && connectionTwo == null)
               || (_leg1Connection == connectionTwo && connectionOne == null);
    }

    protected override void QuickRelease()
    {
        ResumeCommand.Execute(Leg1Call);
    }
}
