/*
 * Checks how AutomationEnvironmentService reads a start-argument string. The environment comes
 * from the host of the URL after -r. The portal URL is the -b URL when one is given; otherwise it
 * is the rest host with its "rest" part turned into "portal". Arguments without -r are refused
 * when the service is built.
 */
using System;
using C9Automation.Configuration;
using C9Automation.ConfigurationManagement;
using Xunit;

namespace C9AutomationTests
{
    /// <summary>
    /// The environment and portal that a trader's start arguments point at, as the user-set pool reads them.
    /// </summary>
    public class AutomationEnvironmentTests
    {
        /// <summary>
        /// The -a flag before -r does not change the reading. A restdev300 host must read as Dev300
        /// and not Dev3, so the part after "rest" is not matched by its prefix alone. The bare rest
        /// host is Prod.
        /// </summary>
        [Theory]
        [InlineData("-a -r https://restdev300.tradevoice.example", AutomationEnvironment.Dev300)]
        [InlineData("-r https://restdev3.tradevoice.example", AutomationEnvironment.Dev3)]
        [InlineData("-r https://restqa1.tradevoice.example", AutomationEnvironment.Qa1)]
        [InlineData("-r https://restqa2.tradevoice.example", AutomationEnvironment.Qa2)]
        [InlineData("-r https://rest.tradevoice.example", AutomationEnvironment.Prod)]
        public void The_environment_is_read_from_the_rest_url(string startArgs, AutomationEnvironment environment)
        {
            Assert.Equal(environment, new AutomationEnvironmentService(startArgs, UserSetType.Trader).ReadOnlyEnv);
        }

        [Fact]
        public void The_portal_is_the_bearer_url_or_else_the_rest_host_named_for_the_portal()
        {
            // A -b URL wins over any portal name derived from the rest host.
            var named = new AutomationEnvironmentService("-r https://restqa2.tradevoice.example -b https://sso.other.example", UserSetType.Cdt);
            Assert.Equal(new Uri("https://sso.other.example"), named.BuildPortalUrl());

            // With no -b, restqa2 becomes portalqa2 by swapping "rest" for "portal" in the host.
            var derived = new AutomationEnvironmentService("-r https://restqa2.tradevoice.example", UserSetType.Cdt);
            Assert.Equal(new Uri("https://portalqa2.tradevoice.example"), derived.BuildPortalUrl());
            // GetRestUrl hands back the -r URL unchanged.
            Assert.Equal(new Uri("https://restqa2.tradevoice.example"), derived.GetRestUrl());
        }

        [Fact]
        public void Start_arguments_without_a_rest_url_are_refused()
        {
            // The constructor itself throws, so a missing rest URL fails before any URL is asked
            // for.
            Assert.Throws<ArgumentNullException>(() => new AutomationEnvironmentService("-a", UserSetType.Trader));
        }
    }
}
