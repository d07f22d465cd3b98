/*
 * Passes DivertNotification messages to the CDT manager. It also acts as an ILongRunnable by
 * handing polling, start and stop to the injected ILocalLongRunningHandler, so the manager
 * receives pushed updates while the handler drives polling.
 */
using C9CallTypes.CloudDialTone.Contracts.Services;
using C9RemoteContracts;
using DrariRia.Dto;
using DrameNix.Common.Components.RemoteControl.MessageHandlers;
using System.Threading;

namespace C9CallTypes.CloudDialTone.RemoteMessageHandler
{
    public class CdtExtensionDivertStatusRemoteMessageHandler : RemoteMessageHandlerBase<DivertNotification>, ILongRunnable
    {
        private readonly ICdtManager _cdtManager;
        private readonly ILocalLongRunningHandler _longRunnable;

        public CdtExtensionDivertStatusRemoteMessageHandler(ICdtManager cdtManager, ILocalLongRunningHandler longRunnable)
        {
            _cdtManager = cdtManager;
            _longRunnable = longRunnable;
        }

        public override void Execute(DivertNotification remoteEventReceived, CancellationToken ct)
        {
            _cdtManager.OnReceiveRealTimeUpdate(remoteEventReceived);
        }

        public void ExecutePoll(CancellationToken ct = new CancellationToken()) => _longRunnable.Execute(CancellationToken.None);

        public void Start() => _longRunnable.Start();

        public void Stop() => _longRunnable.Stop();
    }
}
