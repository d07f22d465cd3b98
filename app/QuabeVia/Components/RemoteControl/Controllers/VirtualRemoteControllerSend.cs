/*
 * Sends outgoing messages through the first attached broadcaster that accepts them, with no socket
 * behind it. The constructor starts the inherited action queue and sets the state to Connected on
 * that queue, so sending works as soon as a broadcaster is attached. Send checks three things in
 * turn: a broadcaster matches, the queue is running, and the state is Connected. It then enqueues
 * that broadcaster's AppendToSendQueue call. Broadcasters are tried in the order they were
 * attached.
 */
using System.Collections.Generic;
using System.Linq;
using C9Logging.Contracts;
using DrariRia.Dto;
using C9RemoteContracts;
using C9RemoteContracts.Model;
using DrameNix.Common.Concurrency;
using DrameNix.Common.Events;

namespace QuabeVia.Components.RemoteControl.Controllers
{
    public class VirtualRemoteControllerSend : VirtualRemoteControllerReceive,
        IRemoteControllerSend<OutgoingMessage>
    {
        private readonly ILogService _logService;
        private readonly IList<IRemoteMessageBroadcaster> _broadcasters = new List<IRemoteMessageBroadcaster>();

        public VirtualRemoteControllerSend(IConcurrentActionQueueFactory concurrentActionQueueFactory,
            ILogService logService):base(concurrentActionQueueFactory,logService)
        {
            _logService = logService;
            Queue.Start();

            UpdateStateConnectionStateOnQueue(ConnectionState.Connected);
        }

        public void Send(object message)
        {
            // The first accepting broadcaster wins. A message is silently dropped when no
            // broadcaster accepts it, when the queue is stopped, or when the state is not
            // Connected.
            var targetCaster = _broadcasters.FirstOrDefault(b => b.CanSend(message));
            if (targetCaster == null)
                return;

            if (!Queue.IsStarted)
                return;

            if (State != ConnectionState.Connected)
                return;

            Queue.Enqueue(() => targetCaster.AppendToSendQueue(message));
        }

        public bool CanSend<TV>() where TV : class
        {
            return _broadcasters.Any(b => b.CanSend<TV>());
        }

        public bool CanSend(object arg)
        {
            return _broadcasters.Any(b => b.CanSend(arg));
        }

        public bool CanSendIgnoreCallTypeCheck(object arg)
        {
            return _broadcasters.Any(b => b.CanSend(arg));
        }

        public void AttachBroadcaster(IRemoteMessageBroadcaster broadcaster)
        {
            _broadcasters.Add(broadcaster);
        }

        public void SendMessageOnQueue(IRemoteMessageBroadcaster broadCaster, OutgoingMessage message)
        {
            // The message goes back through Send from the queue, so the broadcaster is chosen
            // again by Send's first-match rule and the append runs on a later queue turn.
            Queue.Enqueue(() => Send(message));
        }

        /// <summary>
        /// State changes trigger nothing in this controller.
        /// </summary>
        protected override void OnConnectionStateChanged(ConnectionState oldState, ConnectionState newState)
        {
        }
    }
}
