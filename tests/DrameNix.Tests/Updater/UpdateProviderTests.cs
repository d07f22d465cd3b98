using System.Threading.Tasks;
using C9Logging.Contracts;
using DrameNix.Common.Components.Squirrel;
using DrameNix.Common.Config;
using DrameNix.Tests.Components;
using Xunit;

namespace DrameNix.Tests.Updater
{
    public class UpdateProviderTests
    {
        [Fact]
        public async Task A_failed_update_check_is_reported_as_an_update_failure_before_the_watchdog_fires()
        {
            // No update address is configured here, so the check itself fails.
            var settings = Fake.Of<IAppSettings>((name, args) => name == "get_AutoUpdate" ? true : null);
            using var provider = new UpdateProvider(Fake.Of<ILogService>(), settings);
            var failed = new TaskCompletionSource<bool>();
            provider.UpdateFailed += _ => failed.TrySetResult(true);

            provider.CheckUpdate();

            // The watchdog would say "Update Server Unavailable." only after 5 seconds.
            Assert.Same(failed.Task, await Task.WhenAny(failed.Task, Task.Delay(4000)));
        }
    }
}
