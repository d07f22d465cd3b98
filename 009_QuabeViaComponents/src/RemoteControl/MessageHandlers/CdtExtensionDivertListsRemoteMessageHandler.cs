/*
 * Takes divert-list messages of type CdtExtensionDivertLists from the remote-control channel and
 * passes each one unchanged to the CDT manager's real-time update method, after the base class has
 * checked the message type.
 */
using DrariRia.Dto;
using C9RemoteContracts;
using DrameNix.Common.Components.RemoteControl.MessageHandlers;
using DrameNix.Common.DispatcherProvider;
using QuabeVia.Components.Cdt;
using System.Threading;

namespace QuabeVia.Components.RemoteControl.MessageHandlers
{
    public class CdtExtensionDivertListsRemoteMessageHandler : RemoteMessageHandlerBase<CdtExtensionDivertLists>
    {
        private readonly IDispatcherProvider _dispatcherProvider;
        private readonly ICdtManager _cdtManager;
        
        public CdtExtensionDivertListsRemoteMessageHandler(
            IDispatcherProvider dispatcherProvider,
            ICdtManager cdtManager)
        {
            _dispatcherProvider = dispatcherProvider;
            _cdtManager = cdtManager;
        }
        
        public override void Execute(CdtExtensionDivertLists remoteEventReceived, CancellationToken ct)
        {
            // Runs synchronously on the caller's thread, and the cancellation token is never read,
            // so cancelling has no effect once a message reaches this point.
            _cdtManager.OnReceiveRealTimeUpdate(remoteEventReceived);
        }
    }
}
