/*
 * Drives WarningToneService through a login, a warned call, a logoff, a second login and an
 * unwarned call. It uses a real EventAggregator and a real action queue. After the second login
 * the gateway must see no new StartBeepTone, which shows that call state from the first session
 * does not carry over.
 */
using System.Linq;
using C9Logging.Contracts;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Components.WarningTone;
using DrameNix.Common.Concurrency;
using DrameNix.Common.Events;
using DrameNix.Tests.Components;
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;
using Prism.Events;
using Xunit;

namespace DrameNix.Tests.Calls
{
    public class WarningToneServiceTests
    {
        // A call warns, the user logs off and on again, and a new call without warning comes in:
        // no tone starts again for the call of the last session.
        [Fact]
        public void After_logging_on_again_the_old_calls_start_no_tone()
        {
            var events = new EventAggregator();
            var gateway = Fake.Of<IGatewayService>();
            // The factory fake hands out this one queue for every Create call, so the test can
            // wait on the same queue the service uses.
            var queue = new ConcurrentActionQueueFactory().Create();
            var profile = Fake.Of<IAudioProfile>((name, args) => name == "get_SpeakerOutputDevice" ? "Speakers" : null);
            var service = new WarningToneService(Fake.Of<ILogService>(), events,
                Fake.Of<IUserPreferenceCacheService>((name, args) => name == "get_General" ? new General() : null),
                gateway, null, null, Fake.Of<IConcurrentActionQueueFactory>((name, args) => queue),
                Fake.Of<IAudioProfileStore>((name, args) => name == "get_SelectedAudioProfile" ? profile : null));
            var session = new Session { BeepLvl = -20, BeepLocal = "on", Fname = "Other firm" };

            events.GetEvent<LoginCompleted>().Publish(null);
            // Waiting up to five seconds on an empty action serves as a barrier, so the login
            // handling can run before the call is updated.
            queue.TaskEnqueue(() => { }).Wait(5000);
            service.UpdateSession("call1", true, true, AudioDeviceTarget.Speaker, new[] { session }, false);
            service.OnLogOff().Task.Wait(5000);
            // The snapshot marks where the first session ends, so the final check looks only at
            // gateway calls made after the logoff.
            var callsBefore = Fake.CallsOf(gateway).Count;
            Assert.Contains(Fake.CallsOf(gateway), call => call.Name == "StartBeepTone");
            events.GetEvent<LoginCompleted>().Publish(null);
            queue.TaskEnqueue(() => { }).Wait(5000);
            service.UpdateSession("call2", false, true, AudioDeviceTarget.Speaker, new[] { session }, false);
            // Asserting on Wait's result makes a stalled queue fail the test rather than let the
            // last check pass with no work done.
            Assert.True(queue.TaskEnqueue(() => { }).Wait(5000));

            Assert.DoesNotContain(Fake.CallsOf(gateway).Skip(callsBefore), call => call.Name == "StartBeepTone");
        }
    }
}
