using System;
using System.IO;
using C9UIAutomation;
using Xunit;

namespace C9AutomationTests
{
    /// <summary>
    /// Where the instance manager finds the client it starts, and what it does when there is none.
    /// </summary>
    public class InstanceManagerTests
    {
        [Fact]
        public void The_configured_client_is_the_one_started()
        {
            var exe = Path.GetTempFileName();
            try
            {
                Assert.Equal(exe, new SimpleInstanceManager(exe, "-a").GetPathToDrameNix());
            }
            finally
            {
                File.Delete(exe);
            }
        }

        [Fact]
        public void Without_a_client_nothing_is_found_and_start_is_refused()
        {
            var manager = new SimpleInstanceManager(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".exe"), null);

            Assert.Null(manager.GetPathToDrameNix());
            Assert.False(manager.IsStarted);
            Assert.Throws<ArgumentNullException>(() => manager.Start());
        }
    }
}
