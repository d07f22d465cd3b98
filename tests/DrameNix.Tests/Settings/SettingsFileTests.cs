using System;
using System.IO;
using System.Threading;
using C9Logging.Contracts;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Tests.Components;
using Xunit;

namespace DrameNix.Tests.Settings
{
    // The test points the process's local data folder elsewhere, so it runs when no other test runs.
    [CollectionDefinition(nameof(SettingsFileTests), DisableParallelization = true)]
    [Collection(nameof(SettingsFileTests))]
    public class SettingsFileTests
    {
        // Each save also writes a backup stamped to the second and keeps five settings files; the
        // live file must be among them, and it is what a later start reads.
        [Fact]
        public void After_seven_saves_a_new_settings_service_loads_the_last_values()
        {
            var localData = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Path.GetTempPath(), "settings-" + Guid.NewGuid().ToString("N")));
            try
            {
                for (var save = 1; save <= 7; save++)
                {
                    Thread.Sleep(1001 - DateTime.Now.Millisecond);
                    Assert.True(new IniApplicationSettingsFileService(Fake.Of<ILogService>()).Set(new ApplicationSettings { TempRpcpinginterval = save }));
                }

                Assert.Equal(7, new IniApplicationSettingsFileService(Fake.Of<ILogService>()).Get().TempRpcpinginterval);
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", localData);
            }
        }
    }
}
