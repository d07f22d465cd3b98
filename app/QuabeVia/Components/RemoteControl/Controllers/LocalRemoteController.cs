/*
 * Coordinates local long-running handlers as a remote controller with no network connection of its
 * own. Handlers are collected through AttachHandler and are then started or stopped together by
 * the base controller's Start and Stop.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DrameNix.Common.Concurrency;
using C9Logging.Contracts;
using C9RemoteContracts;

namespace QuabeVia.Components.RemoteControl.Controllers
{
    public class LocalRemoteController : RemoteControllerBase, ILongRunningLocalRemoteController
    {
        /// <summary>
        /// Handlers are started and stopped in the order they were attached. A handler attached
        /// after Start is not started until Start is called again.
        /// </summary>
        private readonly IList<ILocalLongRunningHandler> _handlers = new List<ILocalLongRunningHandler>();

        public LocalRemoteController(
            IConcurrentActionQueueFactory concurrentActionQueueFactory,
            ILogService logService) : base(concurrentActionQueueFactory, logService)
        {
        }

        public void AttachHandler(ILocalLongRunningHandler handler)
        {
            _handlers.Add(handler);
        }

        public override void Start()
        {
            foreach (var handler in _handlers)
                handler.Start();
        }

        public override Task Stop()
        {
            foreach (var handler in _handlers)
                handler.Stop();
            // Each handler's Stop is called synchronously, so the task returned here is already
            // complete.
            return Task.CompletedTask;
        }
    }
}
