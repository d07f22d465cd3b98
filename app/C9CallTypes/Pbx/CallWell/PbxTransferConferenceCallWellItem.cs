/*
 * Represents a two-leg PBX transfer or conference in the call well. Leg 1 is the
 * exclusive-hold/conference connection and leg 2 is the mute/unknown one. The item is ready as
 * soon as it is built, keeps one volume for both legs, and its quick release resumes leg 1.
 */
using Prism.Commands;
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

public class PbxTransferConferenceCallWellItem : PbxCallWellItemBase
{
    private readonly IConnection _leg1Connection;
    private readonly IConnection _leg2Connection;
    private readonly ITaskFactory _taskFactory;
    private int _volume;

    public PbxTransferConferenceCallWellItem(ILogService logService, IConnection leg1Connection, IConnection leg2Connection, AudioDeviceTarget device, IPbxManager pbxManager,
        ICloudHubService cloudHubService, ITaskFactory taskFactory) : base(logService, device, pbxManager, cloudHubService)
    {
        _leg1Connection = leg1Connection;
        _leg2Connection = leg2Connection;
        _taskFactory = taskFactory;
        Leg1Call = leg1Connection?.Underlying as CallModel;
        Leg2Call = leg2Connection?.Underlying as CallModel;

        var leg1 = leg1Connection as PbxConnection;
        var leg2 = leg2Connection as PbxConnection;

        // Both connections must be PbxConnections; a null argument or another type throws here.
        Leg1InvokeMode = leg1!.InvokeMode;
        Leg2InvokeMode = leg2!.InvokeMode;

        // The item counts as a conference when leg 1's call model is in the Conference UI state.
        IsConference = Leg1Call is {CallState: C9CallTypes.Pbx.Contracts.Services.PbxServices.Models.CallUiStates.Conference};

        // Leg 2's volume is used if it is above zero, otherwise leg 1's, otherwise 100; for
        // example, leg 2 at 0 and leg 1 at 40 gives 40. The value goes through the setter, which
        // also writes it to both call models.
        Volume = Leg2Call?.Volume > 0 ?
            Leg2Call.Volume 
            : Leg1Call?.Volume > 0 ? 
                Leg1Call.Volume
                : 100;

        IsReady = true;

        QuickReleaseToolTip = "Resume exclusive hold";
    }

    public PbxInvokeMode Leg2InvokeMode { get; }
    public PbxInvokeMode Leg1InvokeMode { get; }

    public IConnection Leg2Connection => _leg2Connection;

    public IConnection Leg1Connection => _leg1Connection;
    /// <summary>
    /// Leg 1's identifier is used when leg 1 exists; the fallback text applies only when leg 2's
    /// identifier is null.
    /// </summary>
    public override string ArIdentifier => _leg1Connection != null
        ? _leg1Connection.ArIdentifier
        : _leg2Connection.ArIdentifier ?? "Leg2IsNull";
    public int Volume
    {
        get => _volume;
        set
        {
            // Both legs are written only when the value actually changes, which keeps the two legs
            // at the same volume.
            if(SetProperty(ref _volume, value))
            {
                if(Leg2Call is not null) Leg2Call.Volume = value;
                if (Leg1Call is not null) Leg1Call.Volume = value;
            }
        }
    }
    public bool IsConference { get; }

    public CallModel Leg1Call { get; }

    public CallModel Leg2Call { get; }

    public override bool IsSameConnection(PbxConnection connectionOne, PbxConnection connectionTwo)
    {
        // This matches the same two connections in either order.
        return (_leg1Connection == connectionOne && _leg2Connection == connectionTwo)
               || (_leg1Connection == connectionTwo && _leg2Connection == connectionOne);
    }

    protected override void QuickRelease()
    {
        ResumeCommand.Execute(Leg1Call);
    }
}
