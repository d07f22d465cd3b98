/*
 * Carries one shout-down connection request to the composite strategy. It holds the source view
 * model, the invoke mode and whether release is momentary. The base class receives the source's
 * C9RefNum, the target device and the selected device.
 */
using System;
using C9CallTypes.Composite.Contracts;
using C9CallTypes.ShoutDown.Contracts;
using MineTra.Contracts;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;

namespace C9CallTypes.ShoutDown.Connection;

public class ShoutDownConnectionRequest : DeviceOverrideConnectionRequestBase
    , IConnectionRequest<IShoutDownViewModel, CompositeInvokeMode, ShoutDownConnectionResult>
{
    /// <summary>
    /// IsMomentaryRelease is true unless the caller passes false, and a null source fails here when
    /// its C9RefNum is read.
    /// </summary>
    public ShoutDownConnectionRequest(InvokeSource invokeSource, IShoutDownViewModel source, CompositeInvokeMode invokeMode, AudioDeviceTarget? targetDevice, AudioDeviceAvailable audioDeviceSelected, bool isMomentaryRelease = true) : base(invokeSource, source.C9RefNum, targetDevice, audioDeviceSelected)
    {
        Source = source;
        InvokeMode = invokeMode;
        IsMomentaryRelease = isMomentaryRelease;
    }

    public IShoutDownViewModel Source { get; }
    public CompositeInvokeMode InvokeMode { get; }
    public bool IsMomentaryRelease { get; }
    public Action<ShoutDownConnectionResult> ExecuteResult { get; set; }

    /// <summary>
    /// This explicit implementation does nothing, so no post-execution work runs for this request
    /// type.
    /// </summary>
    void IConnectionRequest<ShoutDownConnectionResult>.PostExecution(ShoutDownConnectionResult result)
    {
    }

    public override ConnectionStrategyType StrategyType => ConnectionStrategyType.Composite;

    /// <summary>
    /// No extra request details are logged, and the log shows the invoke mode from LogInvokeMode
    /// instead.
    /// </summary>
    protected override string GetRequestLogDetails() => string.Empty;

    protected override string LogInvokeMode()
    {
        return InvokeMode.ToString();
    }
}
