using C9CloudHub.Wpf;
using DrameNix.Tests.Components;
using QuabeVia.Components.Settings.CloudHub;
using Xunit;

namespace DrameNix.Tests.CloudHub
{
    public class CloudHubStatusServiceTests
    {
        // A hub whose firmware matches the version wanted shows its settings page. The function-key
        // page names WPF types and gets no stand-in here, so Setup stops at it, after the settings page.
        [Fact]
        public void MatchingVersionsShowTheSettingsPage()
        {
            var page = Fake.Of<ICloudHubSettingsViewModel>();
            var service = Fake.Build<CloudHubStatusService>(page);

            Record.Exception(() => service.Setup(null, true, false, "0.0.36", "0.0.36"));

            Assert.Contains(Fake.CallsOf(page), c => c.Name == "set_Visible" && (bool)c.Args[0]);
        }
    }
}
