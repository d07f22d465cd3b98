/*
 * The receive side of the virtual controller. Handlers are attached in order, and each incoming
 * message is reduced to its InitiateCall or ReleaseCall payload, which goes to the first handler
 * that accepts it. Start and Stop do nothing, since no connection is opened.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using C9Logging.Contracts;
using DrariRia.Dto;
using C9RemoteContracts;
using DrameNix.Common.Concurrency;

namespace QuabeVia.Components.RemoteControl.Controllers
{
    /// <summary>
    /// The protected constructor means only derived types can create an instance.
    /// </summary>
    public class VirtualRemoteControllerReceive : RemoteControllerBase, IRemoteControllerReceive<IncomingMessage>
    {
        protected readonly IList<IRemoteMessageHandler> Handlers = new List<IRemoteMessageHandler>();
        
        protected VirtualRemoteControllerReceive(IConcurrentActionQueueFactory concurrentActionQueueFactory, ILogService logService) : base(concurrentActionQueueFactory, logService)
        {
        }
        
        public void AttachHandler(IRemoteMessageHandler handler)
        {
            Handlers.Add(handler);
        }

        /// <summary>
        /// InitiateCall wins when both payloads are set, and a message with neither is ignored.
        /// Example: a message carrying only ReleaseCall passes that ReleaseCall object to the
        /// handlers.
        /// </summary>
        public void BreakupMessage(IncomingMessage receivedMessage, CancellationToken token)
        {
            object incoming = null;
            
            if (receivedMessage.InitiateCall != null)
                incoming = receivedMessage.InitiateCall;
            else if (receivedMessage.ReleaseCall != null)            
                incoming = receivedMessage.ReleaseCall;

            if (incoming == null)
                return;
            
            // Handlers are tried in the order they were attached, and the loop stops after the
            // first one that accepts the payload, so at most one handler runs per message.
            foreach (var handler in Handlers)
            {
                if (!handler.CanHandle(incoming)) 
                    continue;
                
                handler.Execute(incoming, token);
                break;
            }
        }

        public override void Start()
        {
        }

        public override Task Stop()
        {
            return Task.CompletedTask;
        }
    }
}
