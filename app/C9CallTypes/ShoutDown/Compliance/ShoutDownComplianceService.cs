/*
 * Defers shout-down compliance work: Process and LogOn are pushed onto a concurrent action queue
 * that the constructor starts, so the base logic runs on that queue rather than in the caller's
 * call.
 */
using DrameNix.Common.Compliance;
using DrameNix.Common.Concurrency;
using C9StateMachine;

namespace C9CallTypes.ShoutDown.Compliance
{
    public class ShoutDownComplianceService : ComplianceServiceBase<ShoutDownComplianceRequest, ShoutDownState>
    {
        public readonly IConcurrentActionQueue _concurrentActionQueue;

        public ShoutDownComplianceService(IConcurrentActionQueueFactory concurrentActionQueueFactory)
        {
            _concurrentActionQueue = concurrentActionQueueFactory.GetOrCreate();
            _concurrentActionQueue.Start();
        }

        public override void Process(ShoutDownComplianceRequest request)
        {
            // Returns as soon as the work is queued, before the request is handled.
            _concurrentActionQueue.Enqueue(() => base.Process(request));
        }

        public override void LogOn()
        {
            _concurrentActionQueue.Enqueue(() => base.LogOn());
        }

        protected override IComplianceCall<ShoutDownComplianceRequest, ShoutDownState> CreateCall(
            ShoutDownComplianceRequest request, string ucid)
        {
            return new ShoutDownComplianceCall(ucid, request);
        }

        /// <summary>
        /// A new call is created only when the current state is busy and the request is not an
        /// unsubscribe.
        /// </summary>
        protected override bool ShouldCreateCall(ShoutDownComplianceRequest request)
        {
            return request.CurrentState.IsShoutDownBusyState(request.IsGatewayUBusySignaledOnly) &&
                   (request.ComplianceRequestReason != ComplianceRequestReason.Unsubscribe);
        }
    }
}
