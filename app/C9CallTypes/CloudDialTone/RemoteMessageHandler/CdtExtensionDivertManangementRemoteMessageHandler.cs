/*
 * Passes every CdtUserExtensionDiverManagement message straight to the CDT manager's
 * OnReceiveRealTimeUpdate. No filtering or other work happens here.
 */
using C9CallTypes.CloudDialTone.Contracts.Services;
using DrariRia.Dto;
using DrameNix.Common.Components.RemoteControl.MessageHandlers;
using DrameNix.Common.DispatcherProvider;
using System.Threading;

namespace C9CallTypes.CloudDialTone.RemoteMessageHandler
{
    public class CdtExtensionDivertManangementRemoteMessageHandler :
        RemoteMessageHandlerBase<CdtUserExtensionDiverManagement>
    {
        private readonly IDispatcherProvider _dispatcherProvider;
        private readonly ICdtManager _cdtManager;

        public CdtExtensionDivertManangementRemoteMessageHandler(IDispatcherProvider dispatcherProvider, ICdtManager cdtManager)
        {
            _dispatcherProvider = dispatcherProvider;
            _cdtManager = cdtManager;
        }

        public override void Execute(CdtUserExtensionDiverManagement remoteEventReceived, CancellationToken ct)
        {
            _cdtManager.OnReceiveRealTimeUpdate(remoteEventReceived);
        }
    }

}
