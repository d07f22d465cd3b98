/*
 * Carries one connection request for a call model to the C2C strategy: the call, its
 * PbxInvokeMode, an optional target device, the invoke source and a cloud-hub flag. The base class
 * receives the invoke source, the call's C9RefNum and the device. C2CConnectionStrategy.Execute
 * reads the mode and the flag.
 */
using System;
using MineTra.Contracts;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using C9CallTypes.Pbx.Contracts.Connection;
using C9CallTypes.Pbx.Contracts.Services.CallManager;

namespace C9CallTypes.Pbx.Connection
{
    public class C2CConnectionRequest : ConnectionRequestBase, IConnectionRequest<ICallModel, PbxInvokeMode, C2CConnectionResult>
    {
        public C2CConnectionRequest(ICallModel source, PbxInvokeMode invokeMode, AudioDeviceTarget? targetDevice, InvokeSource invokeSource, bool fromCloudHub = false)
            : base(invokeSource, source.C9RefNum, targetDevice)
        {
            Source = source;
            InvokeMode = invokeMode;
            FromCloudHub = fromCloudHub;
        }

        public override ConnectionStrategyType StrategyType => ConnectionStrategyType.C2C;

        public Action<C2CConnectionResult> ExecuteResult { get; set; }

        /// <summary>
        /// Does nothing with the result once the request has run.
        /// </summary>
        public void PostExecution(C2CConnectionResult result)
        {
        }

        public ICallModel Source { get; }

        public PbxInvokeMode InvokeMode { get; }

        /// <summary>
        /// Every request of this type reports true here, whatever its mode.
        /// </summary>
        public override bool AwaitQueueTask => true;

        public bool FromCloudHub { get; }

        protected override string GetRequestLogDetails()
        {
            return string.Empty;
        }

        protected override string LogInvokeMode()
        {
            return InvokeMode.ToString();
        }
    }
}
