/*
 * Checks that running "learn more" with a relative link on the feature announcement view model
 * does not throw. The service is built over fakes that have no handlers.
 */
using C9Logging.Contracts;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.OS;
using DrameNix.Common.Models;
using DrameNix.Tests.Components;
using QuabeVia.Components.FeatureAnnouncement;
using Xunit;

namespace DrameNix.Tests.FeatureAnnouncement
{
    public class FeatureAnnouncementTests
    {
        [Fact]
        public void Learn_more_on_a_relative_link_opens_nothing_and_does_not_throw()
        {
            var service = new FeatureAnnouncementService(Fake.Of<IApplicationParameters>(), Fake.Of<IApplicationSettingsCacheService>(),
                Fake.Of<IAssemblyService>(), Fake.Of<ISystemIOService>(), Fake.Of<ILogService>());
            var viewModel = new FeatureAnnouncementViewModel(service, Fake.Of<ILogService>());

            // The test has no assertion; it fails only if Execute throws on the relative path.
            viewModel.LearnMoreCommand.Execute("whats-new/rates.html");
        }
    }
}
