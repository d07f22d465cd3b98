/*
 * Represents a single click-to-call PBX connection on one audio device in the call well. The
 * constructor takes the connection's call model and invoke mode and sets the starting readiness. A
 * PbxConnection in Unknown mode is ready at once; any other connection depends on its call model,
 * and UpdateIsReady in the base class can later switch it to ready.
 */
using Prism.Commands;
using C9CallTypes.Pbx.Connection;
using C9CallTypes.Pbx.Contracts.Connection;
using C9CallTypes.Pbx.Contracts.Services.CallManager;
using C9CallTypes.Pbx.Services.PbxServices;
using C9CloudHub.Contracts.Services;
using C9Logging.Contracts;
using MineTra.Contracts;
using DrameNix.Common.CallWell;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;

namespace C9CallTypes.Pbx.CallWell;

public class PbxCallWellItem : PbxCallWellItemBase
{
    private readonly IConnection _pbxConnection;
    private readonly ITaskFactory _taskFactory;
    private bool _canConferenceHold;
    private bool _canTransferHold;

    public PbxCallWellItem(ILogService logService, IConnection pbxConnection, AudioDeviceTarget device, IPbxManager pbxManager,
        ICloudHubService cloudHubService, ITaskFactory taskFactory) : base(logService, device, pbxManager, cloudHubService)
    {
        _pbxConnection = pbxConnection;
        _taskFactory = taskFactory;

        // This is null when the connection is null or its Underlying is not an ICallModel, and in
        // that case readiness below is false.
        DisplayedCall = pbxConnection?.Underlying as ICallModel;

        var pbx = _pbxConnection as PbxConnection;
        // A connection that is not a PbxConnection also reports Unknown here, but only a real
        // PbxConnection in Unknown mode takes the ready branch.
        InvokeMode = pbx?.InvokeMode ?? PbxInvokeMode.Unknown;

        if (pbx is {InvokeMode: PbxInvokeMode.Unknown})
        {
            IsReady = true;
        }
        else
        {
            IsReady = DisplayedCall?.GetIsReadyForCallWell() ?? false;
        }
    }

    public override string ArIdentifier => _pbxConnection.ArIdentifier;
    public PbxInvokeMode InvokeMode { get; }

    public ICallModel DisplayedCall { get; }

    public IConnection UnderlyingConnection => _pbxConnection;

    /// <summary>
    /// This matches only when one argument is this item's connection and the other is null, in
    /// either order, so a pair of two connections never matches.
    /// </summary>
    public override bool IsSameConnection(PbxConnection connectionOne, PbxConnection connectionTwo)
    {
        return _pbxConnection == connectionOne && connectionTwo == null
               || _pbxConnection == connectionTwo && connectionOne == null;
    }

    protected override void QuickRelease()
    {
        // A quick release ends the displayed call through the PBX manager.
        ReleaseCommand.Execute(DisplayedCall);
    }
}
