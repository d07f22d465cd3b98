/*
 * Runs QosStatsService with a task service that only collects the loops it is handed and a task
 * factory that controls how far a loop can get. Starting, stopping and starting again queues loops
 * without running them, so the test chooses when the first call's loop wakes.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using C9CallTypes.Pbx.Contracts.Services.CallManager;
using C9CallTypes.Pbx.Contracts.Services.SipServices;
using C9CallTypes.Pbx.Services.CallManager.QosStats;
using C9Logging.Contracts;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Concurrency;
using DrameNix.Common.Qos;
using DrameNix.Tests.Components;
using Xunit;

namespace DrameNix.Tests.Pbx
{
    public class QosStatsTests
    {
        // A call's stats loop that wakes after the next call's stats have started ends without
        // sampling the ended call again.
        [Fact]
        public void AStoppedCallsLoopEndsWhenTheNextCallsStatsHaveStarted()
        {
            var loops = new List<Action>();
            var delays = 0;
            // Loops are stored, not started, and the call returns null.
            var tasks = Fake.Of<ITaskService>((name, args) => { loops.Add((Action)args[0]); return null; });
            // The && only counts Delay calls: the first two Delays return a completed task, and
            // later Delays and every other call get a task that never completes, so a loop passes
            // at most two delays.
            var factory = Fake.Of<ITaskFactory>((name, args) => name == "Delay" && delays++ < 2 ? Task.CompletedTask : new TaskCompletionSource<bool>().Task);
            var sip = Fake.Of<ISipService>();
            var service = new QosStatsService(Fake.Of<ILogService>(), tasks, sip, Fake.Of<IUserInfoCacheService>(), Fake.Of<IQosRepository>(), factory);

            var ended = Fake.Of<ICallModel>();
            service.StartGatheringStats(ended);
            service.StopGatheringStats(ended);
            service.StartGatheringStats(Fake.Of<ICallModel>());
            // loops[0] is the loop queued by the first StartGatheringStats, run only after the
            // second call's stats have started.
            loops[0]();

            Assert.DoesNotContain(Fake.CallsOf(sip), c => c.Name == "GetStats");
        }
    }
}
