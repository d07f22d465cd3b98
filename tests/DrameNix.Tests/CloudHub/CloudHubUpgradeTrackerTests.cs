/*
 * Checks that the upgrade tracker's overall progress is the rounded mean of its LCD1, LCD2 and CPU
 * values, that the tooltip lists all four, and that ending the upgrade zeroes them.
 */
using C9CloudHub.Services;
using Xunit;

namespace DrameNix.Tests.CloudHub
{
    public class CloudHubUpgradeTrackerTests
    {
        [Fact]
        public void TheOverallProgressIsTheRoundedMeanOfTheThreeUnitsAndEndingTheUpgradeResetsThem()
        {
            // Traced: (90 + 60 + 30) / 3 = 60, which is also the tooltip's last figure.
            var tracker = new CloudHubUpgradeTracker(null) { Upgrading = true, Lcd1InstallProgress = 90, Lcd2InstallProgress = 60, CpuInstallProgress = 30 };
            Assert.Equal(60, tracker.OverallInstallProgress);
            Assert.Equal("LCD1 Progress: 90% \nLCD2 Progress: 60% \nCPU Progress: 30% \nOverall Progress: 60%", tracker.ToolTip);

            // (100 + 87.5 + 0) / 3 = 62.5 rounds to the even 62.
            tracker.Lcd1InstallProgress = 100;
            tracker.Lcd2InstallProgress = 87.5;
            tracker.CpuInstallProgress = 0;
            Assert.Equal(62, tracker.OverallInstallProgress);

            // Clearing Upgrading resets all three unit values to 0, not only the overall figure.
            tracker.Upgrading = false;
            Assert.Equal(0, tracker.OverallInstallProgress);
            Assert.Equal(0, tracker.Lcd1InstallProgress + tracker.Lcd2InstallProgress + tracker.CpuInstallProgress);
        }
    }
}
