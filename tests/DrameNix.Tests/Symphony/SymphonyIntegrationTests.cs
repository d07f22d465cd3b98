/*
 * Runs two background loops of the Symphony integration against fakes. Waits go through a
 * semaphore and an event with five-second limits, so a stalled loop fails the test instead of
 * hanging it.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using C9CallTypes.Intercom.Contracts.Services;
using C9CallTypes.Intercom.Contracts.Services.UserService;
using C9CallTypes.Intercom.Services.UserService;
using C9CloudHub.Contracts.Services;
using C9LocalController.Protocol;
using C9Logging.Contracts;
using C9NamedPipe;
using C9SymphonyIntegration;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Concurrency;
using DrameNix.Common.ProductType;
using DrameNix.Common.Services;
using DrameNix.Tests.Components;
using Xunit;

namespace DrameNix.Tests.Symphony
{
    /// <summary>The intercom status poll and the input-level loop that the Symphony integration runs.</summary>
    public class SymphonyIntegrationTests
    {
        // A status poll that fails once (a network error) does not end polling: when another user
        // is added, the next poll runs and its new statuses are reported.
        [Fact]
        public void A_failed_status_poll_does_not_stop_the_polling()
        {
            // Released once per poll, so the test can wait for the first, failing poll before
            // adding the second user.
            var polls = new SemaphoreSlim(0);
            var calls = 0;
            var service = Fake.Of<IDynamicIntercomUserService>((name, args) =>
            {
                if (name != "AssignUserStatuses") return null;
                polls.Release();
                // Only the first call fails. Interlocked keeps the count exact even if polls run
                // on different threads. Later calls mark every passed user Available, which is a
                // status change the tracker must report.
                if (Interlocked.Increment(ref calls) == 1) return Task.FromException(new HttpRequestException("network down"));
                foreach (var user in (IList<IDynamicIntercomUser>)args[0]) user.Status = DynamicIntercomUserStatus.Available;
                return Task.CompletedTask;
            });
            var tracker = new IntercomStatusTracker(Fake.Of<ILogService>(), service);
            var changed = new ManualResetEventSlim();
            tracker.StatusChanged += (_, _) => changed.Set();

            tracker.Subscribe(new[] { new DynamicIntercomUser { UserName = "ann" } });
            // The first Subscribe triggers the failing poll. Waiting here makes sure the failure
            // has already happened before the second user is added.
            Assert.True(polls.Wait(5000));
            tracker.Subscribe(new[] { new DynamicIntercomUser { UserName = "bob" } });

            // StatusChanged can fire only from a poll after the failed one, so reaching it shows
            // polling carried on. Stop then ends the loop so it does not outlive the test.
            Assert.True(changed.Wait(5000));
            tracker.Stop();
        }

        // After a log-off has stopped the input-level loop, the next login can subscribe to the
        // level and unsubscribe again.
        [Fact]
        public void The_input_level_can_be_subscribed_and_unsubscribed_after_a_log_off()
        {
            // Every two-argument Delay the manager requests waits until its token is cancelled, so
            // the input-level loop never ticks and can end only through cancellation. Every other
            // member answers null.
            var delays = Fake.Of<ITaskFactory>((name, args) => name == "Delay" && args.Length == 2 ? Task.Delay(Timeout.Infinite, (CancellationToken)args[1]) : null);
            var manager = new SymphonyIntegrationManager(Fake.Of<ILogService>(), Fake.Of<ICloudHubService>(), Fake.Of<IIntercomService>(), Fake.Of<IDynamicIntercomUserService>(),
                Fake.Of<IAudioDeviceManager>(), Fake.Of<IDndService>(), Fake.Of<INamedPipeServer>(), Fake.Of<ISymphonyNamedPipeReceiver>(), Fake.Of<IUserPreferenceCacheService>(),
                Fake.Of<ITraderProductTypeService>(), new ConcurrentActionQueueFactory(), Fake.Of<IAudioControl>(), new SymphonyCache(), delays);
            // Subscribe, log off, subscribe again and unsubscribe are sent in that order. The test
            // passes if none of them throws, so whatever the log-off leaves behind must not break
            // the second subscription.
            manager.NotifyMessage(new Request { SubscribeIntercomInputLevel = new SubscribeIntercomInputLevel() });
            manager.OnLogOff();

            manager.NotifyMessage(new Request { SubscribeIntercomInputLevel = new SubscribeIntercomInputLevel() });
            manager.NotifyMessage(new Request { UnsubscribeIntercomInputLevel = new UnsubscribeIntercomInputLevel() });
        }
    }
}
